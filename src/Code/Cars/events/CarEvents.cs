/*
 * Subscribes in Awake to the current car's health and passes each new HP value to the configured
 * handlers. The subscription is removed in OnDestroy.
 */
using System;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using com.beltelor.LORVARELLib.dispose;
using Assets.Code.Screens;
using Object = UnityEngine.Object;
using AdvancedInspector;

namespace Code.Cars.events {
  public class CarEvents : MonoBehaviour, IMB_Awake, IMB_OnDestroy {
    [SerializeField, CreateDerived]
    private CarEventOnHpChange[] onHpChanged;

    private ISubscription hpSubscription;

    public void Awake() {
      // The subscriber receives an optional HP value. When it is empty, the inner loops run zero
      // times and no handler is called.
      hpSubscription = PlayScreen.rxCarInstance
        .optFlatMap(car => car.healthOpt.map(a => a.currentHealth.asVal()).extract())
        .subscribe(NoOpDisposableTracker.instance, hpOpt => {
          foreach (var hp in hpOpt) 
            foreach (var c in onHpChanged)
              c.onHpChanged(hp);
        });
    }

    public void OnDestroy() => hpSubscription.unsubscribe();
  }
}
