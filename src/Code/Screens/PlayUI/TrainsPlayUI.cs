/*
 * Drives a speedometer from the car's speed on each physics tick and hides the tutorial object
 * after a set delay. The MonoBehaviour's FixedUpdate is relayed through an event that Init
 * subscribes to, and Dispose removes that handler.
 */
using System;
using Assets.Code.Models;
using Assets.Code.UI;
using com.beltelor.LORVARELGame.Components;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using InControl;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
  public class TrainsPlayUI : StandardPlayUI, IMB_FixedUpdate {
    [SerializeField, NotNull] private SpeedometerBinding speedometer;
    [SerializeField] private float maxSpeed = 40;

    [SerializeField, NotNull] private GameObject tutorialPrefab;
    [SerializeField] private float tutorialDuration = 10;

    private static readonly string[] tutorialTexts = {
      "Tap button to go faster!",
      "Tap to drive at full speed!"
    };

    /// <summary>
    /// Starts with an empty delegate so FixedUpdate can raise it without a null check before any
    /// Init subscribes.
    /// </summary>
    private event Action onFixedUpdate = delegate { };
    public void FixedUpdate() => onFixedUpdate();

    public new class Init : StandardPlayUI.Init {
      private readonly TrainsPlayUI backing;
      private readonly BaseCar car;

      /// <summary>
      /// Runs the tracked unsubscription, so the backing stops calling this Init's onFixedUpdate.
      /// </summary>
      public void Dispose() { tracker.Dispose(); }

      protected readonly DisposableTracker tracker = new DisposableTracker();

      public Init(TrainsPlayUI backing, StandardPlayUIConstructorParams parameters, LevelNumber levelNumber) : base(backing, parameters) {
        this.backing = backing;

        backing.onFixedUpdate += onFixedUpdate;
        tracker.track(new Subscription(() => {
          if (Log.d.isDebug()) Log.d.debug($"Unsubscribing from handlers: {this}");
          backing.onFixedUpdate -= onFixedUpdate;
        }));

        car = parameters.car;

        // Deactivates the tutorial object tutorialDuration seconds later, timed on the Unity time
        // scale.
        ASync.WithDelay(
          backing.tutorialDuration, () => backing.tutorialPrefab.SetActive(false), backing, TimeScale.Unity
        );
      }

      /// <summary>
      /// Speed as a fraction of maxSpeed, not clamped: 20 units/s with maxSpeed 40 gives 0.5, and
      /// 60 gives 1.5.
      /// </summary>
      public void onFixedUpdate() => backing.speedometer.targetPercentage = car.body.velocity.magnitude / backing.maxSpeed;
    }
  }
}
