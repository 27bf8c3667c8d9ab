/*
 * Each physics step, it moves its Rigidbody2D onto a target Transform through MovePosition and
 * MoveRotation, so the motion goes through the physics engine instead of setting the transform.
 * Only the chosen axes follow; the others keep the body's values.
 */
using AdvancedInspector;
using com.beltelor.LORVARELLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Utils {
  [AdvancedInspector(true)]
  [RequireComponent(typeof(Rigidbody2D))]
  public class FollowTargetBody : MonoBehaviour, IMB_FixedUpdate, IMB_Awake {
    [Expandable(false), NotNull]
    public Transform target;
    private Rigidbody2D rb;

    public bool x;
    public bool y;
    public bool rotation;

    public void Awake() => rb = GetComponent<Rigidbody2D>();
    public void FixedUpdate() => follow();

    private void follow() {
      var p_co = rb.position;
      var b_co = target.position;

      if (x) p_co.x = b_co.x;
      if (y) p_co.y = b_co.y;

      rb.MovePosition(p_co);

      if (rotation) {
        // Only the z Euler angle is used, because a 2D body rotates about z.
        rb.MoveRotation(target.rotation.eulerAngles.z);
      }
    }
  }
}
