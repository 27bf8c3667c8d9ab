/*
 * Pushes every 2D trigger exit into a public Subject that subscribers listen to.
 */
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Utils {
  class TriggerExit2D : MonoBehaviour {
    /// <summary>
    /// NonSerialized keeps Unity from serializing the subject, so the field initializer builds it.
    /// </summary>
    [System.NonSerialized]
    public readonly Subject<Collider2D> triggerExit = new Subject<Collider2D>();

    void OnTriggerExit2D(Collider2D collision) {
      triggerExit.push(collision);
    }
  }
}
