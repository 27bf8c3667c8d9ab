/*
 * Applies a constant force to a Rigidbody2D every physics step, and the subclass applies it only
 * below a speed limit. Start must fetch the body before the first FixedUpdate.
 */
using UnityEngine;
using com.beltelor.LORVARELLib.Components.Interfaces;

namespace Assets.Code.Utils {
  [RequireComponent(typeof(Rigidbody2D))]
  public class ContinuousForce : MonoBehaviour, IMB_Start, IMB_FixedUpdate {
    protected Rigidbody2D body;

    [SerializeField]
    Vector2 movement = Vector2.right;

    public void Start() {
      body = GetComponent<Rigidbody2D>();
    }

    public void FixedUpdate() {
      body.AddForce(movement);
    }
  }

  [RequireComponent(typeof(Rigidbody2D))]
  public class ContinuousForceWithLimit : ContinuousForce, IMB_FixedUpdate {
    [SerializeField]
    float speedLimit = 20;

    public new void FixedUpdate() {
      // Compares squared values to avoid a square root: a limit of 20 stops the force once
      // sqrMagnitude reaches 400.
      if (body.velocity.sqrMagnitude < speedLimit * speedLimit) {
        base.FixedUpdate();
      }
    }
  }
}
