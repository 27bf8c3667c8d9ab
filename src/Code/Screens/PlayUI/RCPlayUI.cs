/*
 * Drives the turbo button and finish-place reporting on the race screen. The MonoBehaviour relays
 * Unity's Update to an event that Init uses to count down the turbo cooldown and fill the gauge.
 * Init also polls the turbo button every frame. A press with no cooldown left applies the turbo
 * speeds, turns on exhaust emission and plays a sound, then restores the original speeds after
 * turboDuration. A shared place counter grows as CarAutoPlay cars finish, and is pushed and reset
 * when play reaches FINISHED.
 */
using System;
using AdvancedInspector;
using Assets.Code.Cars;
using Assets.Code.Models;
using Assets.Code.Utils;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Assets.Code.Screens.PlayUI {
  public class RCPlayUI : StandardPlayUI, IMB_Update {
    public class Init : StandardPlayUI.Init {
      readonly RCPlayUI backing;
      public IObservable<FinishPlace> onRCFinished => _onRCFinished;
      readonly DisposableTracker tracker = new DisposableTracker();
      readonly Subject<FinishPlace> _onRCFinished = new Subject<FinishPlace>();
      /// <summary>
      /// Ready whenever at or below zero; it starts at zero so the first press works, and keeps
      /// falling below zero between presses.
      /// </summary>
      float cooldownLeft;

      public Init(
        RCPlayUI backing, StandardPlayUIConstructorParams parameters, IRxVal<PlayScreen.PlayState> playState
      ) : base(backing, parameters) {
        this.backing = backing;
        
        backing.onUpdate += onUpdate;
        // Disposing the tracker detaches onUpdate from the behaviour's event and stops the
        // per-frame turbo poll.
        tracker.track(
          new Subscription(() => {
            if (Log.d.isDebug()) Log.d.debug($"Unsubscribing from handlers: {this}");
            backing.onUpdate -= onUpdate;
          })
        );
        
        // Count RC finishers
        uint place = 1;
        // The search runs one frame later, so only CarAutoPlay instances existing then are
        // counted.
        ASync.NextFrame(backing, () => {
          var autoPlayers = Object.FindObjectsOfType<CarAutoPlay>();
          
          foreach (var autoPlayer in autoPlayers)
            autoPlayer.finished.subscribe(backing.gameObject, b => {
              if (b) place++;
            });
        });
        
        // When race was completed, push the finish place
        playState.subscribe(backing.gameObject, state => {
          if (state == PlayScreen.PlayState.FINISHED) {
            _onRCFinished.push(new FinishPlace(place));
            // Reset so a later FINISHED state counts from first place again.
            place = 1;
          }
        });
        
        backing.finishCounter.init(onRCFinished);

        var car = (Car) parameters.car;
        // Captured before any turbo, so the delayed restore returns the car to these speeds.
        var initialParameters = new CarSpeedParameters(car);

        // Attach turbo particles to car
        
        var maybeRcParticles = car.maybePlayerCar.map(playerCar => {
          // Prefers particles under the player sprites, then under the car, and otherwise
          // instantiates the default under the body placement spot at the configured offset.
          var rcParticles =
            (
              playerCar.sprites.GetComponentInChildrenOption<RCTurboParticles>() 
                || car.GetComponentInChildrenOption<RCTurboParticles>()
            ).getOrElse(() => {
              var tmp = Object.Instantiate(backing.defaultTurboParticles, 
                playerCar.sprites.bodyPlacement.placementSpot.transform
              );
              tmp.transform.localPosition = backing.defaultTurboParticlesOffset;
              return tmp;
            });
          // The system keeps playing with emission off, so turbo only toggles emission.
          rcParticles.play();
          rcParticles.setEmission(false);
          return rcParticles;
        });

        var turboButton = new PlayUIButton(
          mono: backing,
          objects: new[] { backing.turbo.gameObject },
          actions: new [] { InputController.playerActions.x },
          isActive: () => actionsActive.value
        );
        tracker.track(ASync.EveryFrame(backing, () => {
          if (turboButton.isDown && cooldownLeft <= 0) {
            // The cooldown starts at the press, while the turbo is still active.
            cooldownLeft = backing.turboCooldown;
            backing.turboParameters.apply(car);
            foreach (var rcParticles in maybeRcParticles) {
              rcParticles.setEmission(true);
            }

            if (backing.turboSound) backing.turboSound.play();

            // Uses Unity time scale, so the delay follows time scaling.
            ASync.WithDelay(backing.turboDuration, () => {
              initialParameters.apply(car);
              foreach (var rcParticles in maybeRcParticles)
                rcParticles.setEmission(false);
            }, backing, TimeScale.Unity);
          }

          // Returning true keeps this per-frame callback scheduled.
          return true;
        }));
      }
      
      void onUpdate() {
        cooldownLeft -= Time.deltaTime;
        // Maps turboCooldown→0 onto 0→1, clamped: with cooldown 4 and 1 left the gauge shows 0.75,
        // and stays full once ready.
        backing.turboImage.fillAmount = Mathf.InverseLerp(backing.turboCooldown, 0, cooldownLeft);
      }
    }
    
    private const string TURBO_GROUP = "Turbo";

    event Action onUpdate;

    [SerializeField] [Group(TURBO_GROUP)]
    float turboDuration, turboCooldown;
    [Group(TURBO_GROUP)] [SerializeField] [NotNull] UIClickForwarder turbo;
    [Group(TURBO_GROUP)] [SerializeField] [NotNull] CarSpeedParameters turboParameters;
    [Group(TURBO_GROUP)] [SerializeField] [NotNull] Image turboImage;
    [Group(TURBO_GROUP)] [SerializeField] [NotNull] SoundInfo turboSound;
    [SerializeField] [NotNull] FinishPlaceCounter finishCounter;
    [Group(TURBO_GROUP)] [SerializeField] [NotNull] RCTurboParticles defaultTurboParticles;
    [Group(TURBO_GROUP)] [SerializeField] Vector2 defaultTurboParticlesOffset;

    /// <summary>
    /// Relays the Unity update to Init's handler.
    /// </summary>
    public void Update() {
      onUpdate?.Invoke();
    }
  }
}
