/*
 * Mirrors a reactive hit-point value onto a block bar, growing the bar's capacity to the highest
 * value seen since the last init.
 */
using System;
using Assets.modules.legacy_block_bar;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.unity_serialization;
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
  [Serializable]
  public class HealthBarBinding {
    [SerializeField] private BlockBar bar;
    Option<ISubscription> lastSub = Option<ISubscription>.None;

    public void init(
      IRxVal<uint> hp
    ) {
      // Cancels any earlier subscription so a re-init leaves only the new source writing to the
      // bar.
      foreach (var sub in lastSub) sub.unsubscribe();

      uint maxHealth = 0;
      lastSub = Some.a(hp.subscribe(bar.gameObject, _hp => {
        // Capacity only grows: hp 5, 3, 7 sets max 5 then 7.
        if (maxHealth < _hp) {
          maxHealth = _hp;
          bar.maxActions = _hp;
        }
        bar.activeActions = _hp;
      }));
    }

    public void setActive(bool active) => bar.gameObject.SetActive(active);
  }

  [Serializable]
  public class HealthBarBindingOption : UnityOption<HealthBarBinding> {}
}
