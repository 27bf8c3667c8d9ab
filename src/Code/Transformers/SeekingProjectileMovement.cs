/*
 * Moves a projectile each frame, either toward a Target or along a fixed direction. The
 * MonoBehaviour only forwards Unity's Update to an event. An Init instance subscribes to that
 * event, steers and moves the object, and calls hit on arrival or when the delayed call built from
 * selfDestroyDelay runs. Dispose unsubscribes and stops that call.
 */
using System;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Transformers {
  public class SeekingProjectileMovement : MonoBehaviour, IMB_Update {
    [
      SerializeField, NotNull] 
      Transform projectileImage = null;
    
    [SerializeField] int speed;
    [SerializeField] float selfDestroyDelay = 1f;
    
    [
      SerializeField, NotNull, CreateDerived] 
      CodeEvent[] onHitCodeEvent = CodeEvent.empty;

    public class Init : IDisposable {
      public event Action onHit;
      
      readonly SeekingProjectileMovement backing;
      readonly Either<Target, Vector3> target;
      readonly com.beltelor.LORVARELLib.Concurrent.Coroutine selfDestroyCor;
      Vector3 lastFramePos;
      
      public Init(SeekingProjectileMovement backing, Either<Target, Vector3> target, Vector3 startPos) {
        this.backing = backing;
        this.target = target;
        backing.transform.position = startPos;
        this.backing.onUpdate += update;
        
        lastFramePos = Vector3.zero;
        selfDestroyCor = ASync.WithDelay(backing.selfDestroyDelay, hit, backing);
      }

      void update() {
        // A live Target gives the vector from here to it. A destroyed one keeps the last frame's
        // step, which on the first frame is measured from the origin. A Right value is used as the
        // direction itself, not as a point.
        var direction =  target.isLeft 
        ? target.__unsafeGetLeft is var e && e
          ? e.transform.position - backing.transform.position
          : backing.transform.position - lastFramePos
        : target.__unsafeGetRight;
        
        // Step length is speed times frame time, so speed 10 at 0.02 s moves 0.2 units.
        var realSpeed = direction.normalized * backing.speed * Time.deltaTime;

        // The extra -90° yaw points the image's local +X axis, not +Z, along the step.
        backing.projectileImage.rotation = Quaternion.LookRotation(realSpeed) * Quaternion.Euler(0, -90, 0);
        
        if (direction.sqrMagnitude < realSpeed.sqrMagnitude && target.isLeft) {
          if (target.__unsafeGetLeft is var t && t && t.gameObject.activeInHierarchy) 
            t.hit();
          hit();
        }

        lastFramePos = backing.transform.position;
        backing.transform.Translate(realSpeed);
      }

      void hit() {
        onHit?.Invoke();
        backing.onHitCodeEvent.invoke();
      }

      public void Dispose() {
        backing.onUpdate -= update;
        selfDestroyCor.stop();
      }
    }
    
    event Action onUpdate;
    public void Update() => onUpdate?.Invoke();
  }
}
