/*
 * Forwards an HP change to nested handlers after a configurable delay, measured on the chosen time
 * scale.
 */
using System;
using AdvancedInspector;
using com.beltelor.LORVARELLib.Concurrent;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Code.Cars.events {
  public sealed class CarEventOnHpChangeDelayed : CarEventOnHpChange {
    [SerializeField, CreateDerived]
    private CarEventOnHpChange[] events;

    [SerializeField]
    private float delaySeconds;

    [SerializeField]
    private TimeScale timeScale = TimeScale.UnscaledInEditor;

    public override void onHpChanged(uint newHp) {
      if (events == null || events.Length == 0) {
        return;
      }

      // newHp is captured when the change happens, so rapid changes each schedule their own
      // delayed call carrying their own value.
      ASync.WithDelay(delaySeconds, () => {
        foreach (var c in events) {
          c.onHpChanged(newHp);
        }
      }, timeScale: timeScale);
    }
  }
}
