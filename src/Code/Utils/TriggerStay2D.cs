/*
 * Pushes the other collider into triggerStay on every 2D trigger-stay callback, so subscribers
 * hear from it each physics step while the overlap lasts.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Utils {
  class TriggerStay2D : MonoBehaviour, IMB_OnTriggerStay2D {
    public readonly Subject<Collider2D> triggerStay = new Subject<Collider2D>();

    public void OnTriggerStay2D(Collider2D collision) {
      triggerStay.push(collision);
    }
  }
}
