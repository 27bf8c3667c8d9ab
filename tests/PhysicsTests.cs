/*
 * Checks components that read colliders: RaycastPut drops a prop onto an edge collider below it,
 * WaterMeshGenerator builds a mesh whose top follows a sloped edge on the Water layer, and
 * OnParticleTriggerChangeColor recolours particles that are inside a trigger collider.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Utils;
using UnityEngine;
using Xunit;

/// <summary>Props that find the ground or water with rays, and particles that meet trigger colliders.</summary>
public class PhysicsTests : LevelTest {
  /// <summary>
  /// The points are local to the object, so placing it at `at` shifts every point by that offset.
  /// </summary>
  static EdgeCollider2D edge(string name, Vector2 at, params Vector2[] points) {
    var e = new GameObject(name).AddComponent<EdgeCollider2D>();
    e.transform.position = at;
    e.points = points;
    return e;
  }

  [Fact]
  public void raycastPutSitsAPropOnTheGroundBelowAndTheWaterSurfaceFollowsASlopedEdge() {
    var prop = new GameObject("prop");
    var water = new GameObject("water");
    Host.build(() => {
      edge("ground", new Vector2(0, -1), new Vector2(-10, -1), new Vector2(10, 1));
      prop.transform.position = new Vector3(-5, 2);
      add(prop, "Assets.Code.Utils.RaycastPut");
      edge("surface", Vector2.zero, new Vector2(0, 0), new Vector2(10, 2)).gameObject.layer = (int) unity_setting_handles.Layers.Water;
      water.AddComponent<MeshFilter>();
      var g = water.AddComponent<WaterMeshGenerator>();
      g.lowerTerrain = 0;
      Transform point(string name, float x, float y) {
        var t = new GameObject(name).transform;
        t.SetParent(water.transform, false);
        t.localPosition = new Vector3(x, y);
        return t;
      }
      (g.startPoint, g.endPoint, g.startPoint2, g.endPoint2) = (point("s", 0, 0), point("e", 10, 0), point("s2", 0, -5), point("e2", 10, -5));
    });
    Host.step(3);
    // The ground's points are shifted by the object's y of -1, so the edge runs from (-10, -2) to
    // (10, 0); at x = -5 its height is -2 + 2 * 5 / 20 = -1.5, where the prop must end up.
    near(new Vector3(-5, -1.5f), prop.transform.position);
    // The first vertex stays at the start point (0, 0), and some vertex must sit at (10, 2), the
    // surface edge's height at the end point's x rather than the end point's own y of 0.
    var vertices = water.GetComponent<MeshFilter>().mesh.vertices;
    near(Vector3.zero, vertices[0]);
    Assert.Contains(vertices, v => (v - new Vector3(10, 2)).magnitude < 1e-3f);
  }

  [Fact]
  public void particlesInsideATriggerColliderTakeTheTriggersColour() {
    var fx = new GameObject("fx");
    ParticleSystem ps = null;
    Host.build(() => {
      var zone = new GameObject("zone").AddComponent<BoxCollider2D>();
      zone.transform.position = new Vector3(5, 0);
      ps = fx.AddComponent<ParticleSystem>();
      var trigger = ps.trigger;
      (trigger.enabled, trigger.inside) = (true, ParticleSystemOverlapAction.Callback);
      trigger.SetCollider(0, zone);
      TestUtil.set(add(fx, "Assets.MiniScripts.Util.OnParticleTriggerChangeColor"), "color", Color.red);
    });
    // One particle is emitted at the origin, outside the zone at x = 5, and one after the system
    // is moved onto the zone; after a step only the second one carries the trigger's red.
    ps.Emit(1);
    fx.transform.position = new Vector3(5, 0);
    ps.Emit(1);
    Host.step();
    var particles = new ParticleSystem.Particle[2];
    Assert.Equal(2, ps.GetParticles(particles));
    Assert.Equal((Color32) Color.white, particles[0].startColor);
    Assert.Equal((Color32) Color.red, particles[1].startColor);
  }
}
