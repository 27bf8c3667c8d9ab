/*
 * Floats a rigidbody in Water-layer triggers: once per fixed step it estimates how deep its
 * collider is submerged, then applies buoyancy and drag scaled by that depth, and it raises a
 * splash when re-entering water.
 */
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Utils {
  [RequireComponent(typeof(Collider2D))]
  class WaterFloatSimple : MonoBehaviour {
    Collider2D collider;
    public float buoyancyCoef = 1f;
    public float dragCoef = .5f;
    float radius = 1f;
    int triggerCount;

    [System.NonSerialized]
    public Subject<Collider2D> splash = new Subject<Collider2D>();

    int noWaterFrames;

    void Start() {
      collider = GetComponent<Collider2D>();
      if (collider is CircleCollider2D) {
        radius = (collider as CircleCollider2D).radius;
      } else if (collider is BoxCollider2D) {
        var bsize = (collider as BoxCollider2D).size;
        radius = Mathf.Min(bsize.x, bsize.y) / 2f;
      }
    }

    void OnTriggerStay2D(Collider2D other) {
      if (!gameObject.activeInHierarchy) return;
      // Only the first stay callback per fixed step acts; FixedUpdate resets the count.
      if (triggerCount > 0) return;
      if (other.gameObject.layer != (int)unity_setting_handles.Layers.Water) return;

      triggerCount++;
      var rb2d = collider.attachedRigidbody;

      var velocity = rb2d.velocity;
      var pos = (Vector2)transform.position;
      var rad2 = radius * 2f;
      // The ray starts at the body's top and spans its diameter, so radius 1 and a hit 0.5 down
      // give ratio 1 - 0.5 / 2 = 0.75 submerged.
      var hit = Physics2D.Raycast(pos + Vector2.up * radius, -Vector2.up, rad2, unity_setting_handles.Layers.Water.mask);
      var ratio = 1f;
      var water = hit.collider;
      if (water == null) return;
      if (hit.distance > 0.000001f) {
        ratio = 1 - (hit.distance / (rad2));
      }

      drawForce(Vector2.up * ratio * 5f, Color.blue);

      //Buoyancy
      rb2d.AddForceAtPosition(-Physics2D.gravity * buoyancyCoef * ratio, transform.position);

      var center = pos + Vector2.up * (rad2 * (ratio - .5f));
      // Degrees per second become radians, times the offset to center gives the spin speed there,
      // which is added perpendicular to that offset.
      var torq = rb2d.angularVelocity * Mathf.PI / 180f;
      var centStr = (center - rb2d.position).magnitude;
      var tangential = torq * centStr;

      var toPop = center - rb2d.position;
      var vToPop = new Vector2(-toPop.y, toPop.x).normalized;
      velocity += tangential * vToPop;

      //Drag
      var velocityDir = velocity.normalized;
      float velocityStr = velocity.magnitude;
      var dragForce = velocityStr * (-dragCoef) * ratio * velocityDir;

      rb2d.AddForceAtPosition(dragForce, center);

      drawForce(dragForce, Color.green);
      drawForce(velocityDir, Color.red);

      // More than five fixed steps without water mean a fresh entry; FixedUpdate zeroes the
      // counter afterwards, so each entry splashes once.
      if (noWaterFrames > 5) {
        WaterSplash.splash(water, hit.point, dragForce.magnitude);
        splash.push(water);
      }
    }

    void drawForce(Vector2 force, Color color) {
      Debug.DrawLine(transform.position, transform.position + (Vector3)force, color);
    }

    void FixedUpdate() {
      if (triggerCount == 0) {
        noWaterFrames++;
      } else {
        noWaterFrames = 0;
        triggerCount = 0;
      }
    }
  }
}
