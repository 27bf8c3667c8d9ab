/*
 * Holds a rigidbody at a set distance above terrain with a spring and damper. Each fixed step
 * casts a ray from an offset point along the body's local down axis; on a hit, compression is
 * suspensionDistance minus hit distance, and a force of -frequency times compression minus damping
 * times its rate of change is applied along the ray. A negative force pushes up when the ground is
 * close, and a positive one pulls down when it is farther.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Functional;
using unity_setting_handles;
using UnityEngine;

namespace Assets.Code.Cars {
  public class PullToGroundWithSuspension : MonoBehaviour, IMB_OnDrawGizmosSelected, IMB_FixedUpdate {
    [SerializeField] private LayerMask layerMask = Layers.Terrain.mask;
    [SerializeField] private float groundCheckDistance = 10f;
    [SerializeField] private float suspensionDistance = 1f;
    [SerializeField] private float frequency = 50f;
    [SerializeField] private float dampingRatio = 20f;

    [SerializeField] private Rigidbody2D rigidbody;
    [SerializeField] private Vector2 offset;

    private float prevX;
    private bool hasPrevX;

    public void FixedUpdate() {
      Vector3 position = getPosition();
      Vector2 direction = getDirection();
      var groundRay = Physics2D.Raycast(position, direction, groundCheckDistance, layerMask);

      if (groundRay) {
        float groundX = suspensionDistance - groundRay.distance;
        float groundDifX = groundX - prevX;
        // The first hit after a miss has no valid previous value, so damping is skipped for it.
        if (!hasPrevX) groundDifX = 0;
        prevX = groundX;
        hasPrevX = true;

        float dt = Time.fixedDeltaTime;
        float spring = (-frequency * groundX) - (dampingRatio * groundDifX / dt);

        rigidbody.AddForceAtPosition(direction * spring, position, ForceMode2D.Force);
        Debug.DrawRay(position, (Vector3) direction * spring, Color.blue);
      }
      else {
        hasPrevX = false;
        Debug.DrawRay(position, (Vector3) direction * groundCheckDistance, Color.white);
      }
    }

    private Vector3 getPosition() =>
      rigidbody.transform.TransformPoint(offset);

    private Vector2 getDirection() {
      var carZRotation = rigidbody.transform.eulerAngles.z;
      // Subtracting 90 degrees turns the car's rotation into its local down direction: rotation 0
      // gives (0, -1).
      var yvc = carZRotation - 90;
      var yvcRad = 0.017453292f * yvc;
      return angleToVector2(yvcRad);
    }

    private static Vector2 angleToVector2(float angle) =>
      new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));

    
    public void OnDrawGizmosSelected() {
      var position = getPosition();
      Debug.DrawRay(position, getDirection(), Color.red);
    }
  }
}
