/*
 * Exposes 2D collision callbacks as observables. collisionEnter fires on first contact;
 * collisionEnterStay fires on first contact and on every stay step. Subjects are created only when
 * a property is first read.
 */
using JetBrains.Annotations;
using UnityEngine;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Utils {
  class Collision2DObs : MonoBehaviour {
    public IObservable<Collision2D> collisionEnterStay {
      get =>  _collisionEnterStay ?? (_collisionEnterStay = new Subject<Collision2D>());
    }
    public IObservable<Collision2D> collisionEnter {
      get => _collisionEnter ?? (_collisionEnter = new Subject<Collision2D>());
    }

    Subject<Collision2D> _collisionEnterStay;
    Subject<Collision2D> _collisionEnter;

    [UsedImplicitly]
    void OnCollisionEnter2D(Collision2D collision) {
      // Before a property is read its subject is null, so earlier collisions are dropped.
      _collisionEnter?.push(collision);
      _collisionEnterStay?.push(collision);
    }
    
    [UsedImplicitly]
    void OnCollisionStay2D(Collision2D collision) {
      _collisionEnterStay?.push(collision);
    }
  }
}
