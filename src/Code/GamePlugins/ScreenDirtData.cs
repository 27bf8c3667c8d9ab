/*
 * Spawns a random screen-dirt prefab when a car's floating parts splash into mud. Init collects
 * the splash stream of every WaterFloatSimple under the car and merges the streams. It keeps only
 * events whose object has the mud tag, passes them through onceEvery with a one-second interval,
 * and instantiates a random entry of dirtPrefabs. Dispose ends the subscription.
 */
using System;
using System.Linq;
using AdvancedInspector;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.macros;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.GamePlugins {
  [CreateAssetMenu(menuName = "Game/Screen dirt data"), AdvancedInspector(true)]
  public class ScreenDirtData : ScriptableObject {

    [SerializeField, NotNull, NonEmpty] private GameObject[] dirtPrefabs;

    public class Init : IDisposable {
      private readonly ScreenDirtData backing;
      private readonly ISubscription subscription;

      public Init(ScreenDirtData backing, BaseCar car) {
        this.backing = backing;

        subscription = car.GetComponentsInChildren<WaterFloatSimple>()
          .Select(c => c.splash)
          .ToArray()
          .joinAll()
          .filter(t => t.CompareTag(unity_setting_handles.Tags.mud))
          .onceEvery(1.second())
          .subscribe(NoOpDisposableTracker.instance, _ => spawn());
      }

      private void spawn() {
        // Instantiate is called without a parent, so each dirt object lands at the scene root.
        Instantiate(backing.dirtPrefabs.random().get);
      }

      public void Dispose() => subscription.unsubscribe();
    }
  }
}
