/*
 * Estimates impact strength as the squared change in velocity between physics steps and publishes
 * it on collisionForce. It publishes while the body touches terrain, plus the step after each
 * contact begins, so a one-step touch still reports.
 */
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Utils {
  public class MotorcycleCollision2DForce : MonoBehaviour {
    public readonly Subject<float> collisionForce = new Subject<float>();

    private bool active;
    private bool previousTouching;
    private Vector2 previousVelocity;
    private Rigidbody2D body;

    internal void Start() {
      body = GetComponent<Rigidbody2D>();
    }

    public void FixedUpdate() {
      var velocity = body.velocity;

      var touching = body.IsTouchingLayers(unity_setting_handles.Layers.Terrain.mask);
      if (active || touching) {
        active = false;

        // Example: velocity going from (5,-3) to (5,1) gives a diff of (0,4) and pushes 16.
        var diff = velocity - previousVelocity;
        var diffSqr = diff.sqrMagnitude;
        collisionForce.push(diffSqr);
      }

      if (!previousTouching && touching) {
        active = true;
      }

      previousTouching = touching;
      previousVelocity = velocity;
    }
  }
}
