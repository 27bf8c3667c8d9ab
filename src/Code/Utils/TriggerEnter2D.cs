/*
 * Re-publishes each 2D trigger enter on an observable stream; outside code can subscribe, but only
 * this component pushes.
 */
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Utils {
  class TriggerEnter2D : MonoBehaviour {
    readonly Subject<Collider2D> _triggerEnter = new Subject<Collider2D>();
    public IObservable<Collider2D> triggerEnter => _triggerEnter;

    void OnTriggerEnter2D(Collider2D collision) => _triggerEnter.push(collision);
  }
}
