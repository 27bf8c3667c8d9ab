// Stand-in for the Unity engine (UnityEngine): 2D physics; bodies integrate forces and velocities each fixed step, no collision detection;
// queries (ray and line casts, point and circle overlaps) test the colliders' shapes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public enum ForceMode2D { Force, Impulse }
  public enum RigidbodyInterpolation2D { None, Interpolate, Extrapolate }
  [Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

  public class PhysicsMaterial2D : Object {
    public float bounciness { get; set; }
  }

  /// <summary>Each fixed step (after the scripts' FixedUpdate) a dynamic body gains gravity and its forces and moves by its
  /// velocity; a kinematic body only moves by its velocity or MovePosition/MoveRotation.</summary>
  public sealed class Rigidbody2D : Component {
    static Rigidbody2D() { Host.onFixedUpdate += Physics2D.step; }
    [NonSerialized] Vector2 force;
    [NonSerialized] float torque;
    [NonSerialized] Vector2? movePos;
    [NonSerialized] float? moveRot;
    public bool isKinematic { get; set; }
    public float mass { get; set; } = 1;
    public float gravityScale { get; set; } = 1;
    [field: NonSerialized] public Vector2 velocity { get; set; }
    [field: NonSerialized] public float angularVelocity { get; set; }
    public RigidbodyConstraints2D constraints { get; set; }
    /// <summary>
    /// Interpolation is only stored here; bodies move in the fixed step alone, whereas Unity
    /// smooths the transform between steps when it is set.
    /// </summary>
    public RigidbodyInterpolation2D interpolation { get; set; }
    public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
    public float rotation { get => transform.eulerAngles.z; set { var e = transform.eulerAngles; transform.rotation = Quaternion.Euler(e.x, e.y, value); } }
    internal Collider2D[] colliders => gameObject.GetComponentsInChildren<Collider2D>(true).Where(c => c.attachedRigidbody == this).ToArray();
    internal float inertia {
      // Inertia here is that of a solid rectangle the size of the first collider's world bounds,
      // or a unit square when there is none. For example, mass 2 on a 1 x 1 box gives 2 * (1 + 1)
      // / 12 ≈ 0.167. Unity instead derives inertia from all attached colliders' shapes and
      // densities.
      get { var s = colliders.Select(c => c.bounds.size).FirstOrDefault(); if (s == Vector3.zero) s = Vector3.one; return mass * (s.x * s.x + s.y * s.y) / 12; }
    }
    public bool IsTouchingLayers(int layerMask = -1) => colliders.Any(a => a.IsTouchingLayers(layerMask));

    public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force) {
      if (isKinematic) return;
      if (mode == ForceMode2D.Force) force += f; else velocity += f / mass;
    }
    public void AddRelativeForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force) => AddForce(transform.TransformDirection(f), mode);
    public void AddForceAtPosition(Vector2 f, Vector2 p, ForceMode2D mode = ForceMode2D.Force) {
      AddForce(f, mode);
      var r = p - position;
      AddTorque(r.x * f.y - r.y * f.x, mode);
    }
    public void AddTorque(float t, ForceMode2D mode = ForceMode2D.Force) {
      if (isKinematic) return;
      if (mode == ForceMode2D.Force) torque += t; else angularVelocity += t / inertia * Mathf.Rad2Deg;
    }
    public void MovePosition(Vector2 p) => movePos = p;
    public void MoveRotation(float angle) => moveRot = angle;

    internal void integrate(float dt) {
      if (!isKinematic) {
        // Velocity changes here only through gravity and added forces, with no drag and no contact
        // response, so a falling body keeps speeding up where Unity's solver would damp it or stop
        // it on contact.
        velocity += (Physics2D.gravity * gravityScale + force / mass) * dt;
        angularVelocity += torque / inertia * Mathf.Rad2Deg * dt;
      }
      force = Vector2.zero; torque = 0;
      if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) velocity = new Vector2(0, velocity.y);
      if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) velocity = new Vector2(velocity.x, 0);
      if ((constraints & RigidbodyConstraints2D.FreezeRotation) != 0) angularVelocity = 0;
      if (movePos.HasValue) { position = movePos.Value; movePos = null; }
      else if (velocity != Vector2.zero) position += velocity * dt;
      if (moveRot.HasValue) { rotation = moveRot.Value; moveRot = null; }
      else if (angularVelocity != 0) rotation += angularVelocity * dt;
    }
  }

  /// <summary>A shape: OverlapPoint and the casts test it; it touches what the host delivered a collision or trigger with, until the exit.</summary>
  public abstract class Collider2D : Behaviour {
    internal readonly HashSet<Collider2D> touching = new HashSet<Collider2D>();
    public bool isTrigger { get; set; }
    public float density { get; set; } = 1;
    public Vector2 offset { get; set; }
    public PhysicsMaterial2D sharedMaterial { get; set; }
    public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();
    protected abstract Vector2[] outline();
    internal Vector2[] worldOutline() => outline().Select(p => (Vector2)transform.TransformPoint(p + offset)).ToArray();
    public Bounds bounds {
      get {
        var pts = worldOutline();
        var b = new Bounds(pts.Length > 0 ? (Vector3)pts[0] : transform.position, Vector3.zero);
        foreach (var p in pts) b.Encapsulate(p);
        return b;
      }
    }
    public virtual bool OverlapPoint(Vector2 point) => Physics2D.inPolygon(worldOutline(), point);
    /// <summary>Where a ray (a unit direction) first meets the outline within `max`: the distance and the outline's normal there.</summary>
    internal virtual (float distance, Vector2 normal)? cast(Vector2 origin, Vector2 dir, float max) => Physics2D.castPath(worldOutline(), true, origin, dir, max);
    public bool IsTouchingLayers(int layerMask = -1) => touching.Any(t => t && (layerMask & (1 << t.gameObject.layer)) != 0);
  }

  public class BoxCollider2D : Collider2D {
    public Vector2 size { get; set; } = Vector2.one;
    protected override Vector2[] outline() {
      var h = size / 2;
      return new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) };
    }
  }
  public class CircleCollider2D : Collider2D {
    public float radius { get; set; } = 0.5f;
    protected override Vector2[] outline() =>
      Enumerable.Range(0, 16).Select(i => new Vector2(Mathf.Cos(i * Mathf.PI / 8), Mathf.Sin(i * Mathf.PI / 8)) * radius).ToArray();
    Vector2 center => transform.TransformPoint(offset);
    float worldRadius { get { var s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)); } }
    public override bool OverlapPoint(Vector2 point) => (point - center).sqrMagnitude < worldRadius * worldRadius;
    internal override (float distance, Vector2 normal)? cast(Vector2 origin, Vector2 dir, float max) {
      Vector2 f = origin - center;
      float b = Vector2.Dot(f, dir), disc = b * b - f.sqrMagnitude + worldRadius * worldRadius;
      if (disc < 0) return null;
      var t = -b - Mathf.Sqrt(disc);
      if (t < 0 || t > max) return null;
      return (t, (origin + dir * t - center).normalized);
    }
  }
  public class EdgeCollider2D : Collider2D {
    public Vector2[] points { get; set; } = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
    protected override Vector2[] outline() => points;
    public override bool OverlapPoint(Vector2 point) => false;
    internal override (float distance, Vector2 normal)? cast(Vector2 origin, Vector2 dir, float max) => Physics2D.castPath(worldOutline(), false, origin, dir, max);
  }

  public struct ContactPoint2D {
    public Vector2 point { get; internal set; }
    public Vector2 normal { get; internal set; }
  }

  public class Collision2D {
    internal ContactPoint2D[] _contacts;
    public Collider2D collider { get; internal set; }
    public Collider2D otherCollider { get; internal set; }
    public Rigidbody2D rigidbody { get; internal set; }
    public Rigidbody2D otherRigidbody { get; internal set; }
    public Vector2 relativeVelocity { get; internal set; }
    public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
    public Transform transform => gameObject.transform;
    public ContactPoint2D[] contacts => (ContactPoint2D[])_contacts.Clone();
  }

  public struct RaycastHit2D {
    public Vector2 point { get; set; }
    public Vector2 normal { get; set; }
    public float distance { get; set; }
    public Collider2D collider { get; set; }
    public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
  }

  /// <summary>
  /// No joint here holds its bodies together, and distance and slider joints do nothing at all;
  /// only the motor of a hinge or wheel joint acts, and only on angular velocity. Unity's joints
  /// constrain the bodies' positions.
  /// </summary>
  public abstract class Joint2D : Behaviour {
    public Rigidbody2D connectedBody { get; set; }
    public Rigidbody2D attachedRigidbody => GetComponent<Rigidbody2D>();
  }
  public abstract class AnchoredJoint2D : Joint2D {
    public Vector2 anchor { get; set; }
    public Vector2 connectedAnchor { get; set; }
    public bool autoConfigureConnectedAnchor { get; set; } = true;
  }

  [Serializable] public struct JointMotor2D {
    public float motorSpeed { get; set; }
    public float maxMotorTorque { get; set; }
  }

  /// <summary>A joint with a rotational motor: each fixed step its motor drives the connected body's angular speed
  /// relative to this body (jointSpeed, degrees a second) towards motorSpeed, with at most maxMotorTorque.</summary>
  public abstract class MotorJoint2D : AnchoredJoint2D {
    public bool useMotor { get; set; }
    public JointMotor2D motor { get; set; } = new JointMotor2D { maxMotorTorque = 10000 };
    float w(Rigidbody2D b) => b != null ? b.angularVelocity : 0;
    public float jointSpeed => w(connectedBody) - w(attachedRigidbody);
    public float jointAngle => (connectedBody != null ? connectedBody.rotation : 0) - (attachedRigidbody != null ? attachedRigidbody.rotation : 0);
    internal void drive(float dt) {
      if (!useMotor || !isActiveAndEnabled) return;
      Rigidbody2D a = attachedRigidbody, b = connectedBody;
      float ia = a != null && !a.isKinematic ? 1 / a.inertia : 0, ib = b != null && !b.isKinematic ? 1 / b.inertia : 0;
      if (ia + ib <= 0) return;
      var max = motor.maxMotorTorque * dt;
      var impulse = Mathf.Clamp((motor.motorSpeed - jointSpeed) * Mathf.Deg2Rad / (ia + ib), -max, max) * Mathf.Rad2Deg;
      if (a != null) a.angularVelocity -= impulse * ia;
      if (b != null) b.angularVelocity += impulse * ib;
    }
  }
  public class HingeJoint2D : MotorJoint2D { }
  public class WheelJoint2D : MotorJoint2D { }
  public class SliderJoint2D : AnchoredJoint2D {
    public float angle { get; set; }
    /// <summary>
    /// useMotor and motor are only stored: the fixed step drives only hinge and wheel motors,
    /// unlike Unity, where a slider motor pushes the body along the slide.
    /// </summary>
    public bool useMotor { get; set; }
    public JointMotor2D motor { get; set; }
    /// <summary>How far the connected body (or anchor) lies from this body along the slide direction.</summary>
    public float jointTranslation {
      get {
        var a = attachedRigidbody;
        if (a == null) return 0;
        var d = (connectedBody != null ? connectedBody.position : connectedAnchor) - a.position;
        return Vector2.Dot(d, new Vector2(Mathf.Cos(angle * Mathf.Deg2Rad), Mathf.Sin(angle * Mathf.Deg2Rad)));
      }
    }
  }
  public class DistanceJoint2D : AnchoredJoint2D {
    public float distance { get; set; } = 1;
    public bool autoConfigureDistance { get; set; } = true;
    public bool maxDistanceOnly { get; set; }
  }

  public static class Physics2D {
    public const int DefaultRaycastLayers = -5;
    public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
    public static bool queriesStartInColliders { get; set; } = true;
    static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();
    static Physics2D() { Host.onReset += () => { gravity = new Vector2(0, -9.81f); queriesStartInColliders = true; ignored.Clear(); }; }

    public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true) {
      if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); } else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
    }
    internal static bool collides(Collider2D a, Collider2D b) => !ignored.Contains((a, b));

    static IEnumerable<T> active<T>() => Host.allObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>());
    internal static void step() {
      var dt = Time.fixedDeltaTime;
      foreach (var j in active<MotorJoint2D>()) j.drive(dt);
      foreach (var b in active<Rigidbody2D>()) b.integrate(dt);
    }

    // Queries test the colliders' shapes (triggers too, as Unity's queriesHitTriggers does by default).
    static IEnumerable<Collider2D> colliders(int layerMask) =>
      active<Collider2D>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0);
    internal static bool inPolygon(Vector2[] poly, Vector2 p) {
      var inside = false;
      for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
        if ((poly[i].y > p.y) != (poly[j].y > p.y) && p.x < (poly[j].x - poly[i].x) * (p.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x) inside = !inside;
      return inside;
    }
    public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) => colliders(layerMask).FirstOrDefault(c => c.OverlapPoint(point));
    /// <summary>
    /// A collider matches when the point lies inside it or when its axis-aligned bounds come within
    /// the radius, so the empty corners of a rotated box's or a circle's bounds can match here,
    /// where Unity tests the true shape.
    /// </summary>
    public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) =>
      colliders(layerMask).Where(c => c.OverlapPoint(point) || Vector2.Distance(c.bounds.ClosestPoint(point), point) <= radius).ToArray();
    public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
      cast(origin, direction.normalized, distance, layerMask);
    public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers) =>
      cast(start, (end - start).normalized, (end - start).magnitude, layerMask);

    /// <summary>The nearest collider on the ray. One the ray starts in is hit where it starts (normal against the ray) or,
    /// with queriesStartInColliders off, skipped.</summary>
    static RaycastHit2D cast(Vector2 origin, Vector2 dir, float max, int layerMask) {
      var best = default(RaycastHit2D);
      foreach (var c in colliders(layerMask)) {
        var h = c.OverlapPoint(origin) ? (queriesStartInColliders ? (0, -dir) : null) : c.cast(origin, dir, max);
        if (h is var (d, n) && (!best || d < best.distance))
          best = new RaycastHit2D { point = origin + dir * d, normal = n, distance = d, collider = c };
      }
      return best;
    }
    /// <summary>Where a ray first crosses a path of segments (closed: the last point joins the first), with the normal facing the ray.</summary>
    internal static (float, Vector2)? castPath(Vector2[] path, bool closed, Vector2 origin, Vector2 dir, float max) {
      (float, Vector2)? best = null;
      for (var i = closed ? 0 : 1; i < path.Length; i++) {
        Vector2 a = path[i == 0 ? path.Length - 1 : i - 1], e = path[i] - a, ao = a - origin;
        var den = dir.x * e.y - dir.y * e.x;
        if (Mathf.Abs(den) < 1e-9f) continue;
        float t = (ao.x * e.y - ao.y * e.x) / den, u = (ao.x * dir.y - ao.y * dir.x) / den;
        if (t < 0 || t > max || u < 0 || u > 1 || best?.Item1 <= t) continue;
        var n = new Vector2(-e.y, e.x).normalized;
        best = (t, Vector2.Dot(n, dir) > 0 ? -n : n);
      }
      return best;
    }
  }
}
