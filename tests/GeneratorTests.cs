/*
 * Each test builds a generator component, sets its inputs, steps, and reads the mesh or joints it
 * produced. The expected bounds, counts and coin positions follow from those inputs, so changing
 * an input means working the expected numbers out again.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Utils;
using UnityEngine;
using Xunit;

/// <summary>Components that build meshes and chains for the level.</summary>
public class GeneratorTests : LevelTest {
  /// <summary>
  /// Makes a bare transform at a position, used for rope knots and end points.
  /// </summary>
  static Transform point(string n, Vector3 p) { var t = new GameObject(n).transform; t.position = p; return t; }
  static Bounds bounds(GameObject go) => go.GetComponent<MeshFilter>().sharedMesh.bounds;

  [Fact]
  public void simpleRopeDrawsAStripThroughItsSegmentsAndFollowsThem() {
    var rope = new GameObject("rope");
    Transform[] knots = null;
    Host.build(() => {
      knots = new[] { point("a", Vector3.zero), point("b", new Vector3(2, 0, 0)), point("c", new Vector3(4, 0, 0)) };
      var r = rope.AddComponent<SimpleRopeGenerator>();
      TestUtil.set(r, "segments", knots);
      TestUtil.set(r, "width", 0.5f);
    });
    Host.step();
    var b = bounds(rope);
    // Knots from x 0 to 4 with width 0.5 give a strip from y -0.25 to 0.25.
    near(new Vector3(0, -0.25f, 0), b.min);
    near(new Vector3(4, 0.25f, 0), b.max);
    knots[2].position = new Vector3(4, -3, 0);
    Host.step();
    // Moving the last knot to y -3 lowers the bottom to between -3.3 and -3 after the next step,
    // which shows the mesh follows its knots.
    Assert.InRange(bounds(rope).min.y, -3.3f, -3f);
  }

  [Fact]
  public void physicalRopeChainsItsLinksWithJointsBetweenItsEnds() {
    var rope = new GameObject("rope");
    var holder = new GameObject("links");
    GameObject link = new GameObject("link"), end = new GameObject("end");
    Host.build(() => {
      link.transform.parent = holder.transform;
      link.transform.position = new Vector3(3, 0, 0);
      body(end).position = new Vector2(6, 0);
      var r = rope.AddComponent<PhysicalRopeGenerator>();
      r.segments = 3; r.distance = 2; r.width = 0.2f;
      r.startPoint = point("start", new Vector3(-1, 2, 0)); r.endPoint = end.transform;
      r.body = body(link);
    });
    Host.step();
    // Three segments leave three link bodies under the holder, where the given link sits.
    Assert.Equal(3, holder.GetComponentsInChildren<Rigidbody2D>().Length);
    Assert.All(holder.GetComponentsInChildren<DistanceJoint2D>(), j => Assert.True(j.maxDistanceOnly && j.distance == 2));
    // The given link ends the chain: its second joint holds the end body and its first holds the
    // middle link.
    var last = link.GetComponents<DistanceJoint2D>();
    Assert.Equal(end.GetComponent<Rigidbody2D>(), last[1].connectedBody);
    var middle = Assert.Single(last[0].connectedBody.GetComponents<DistanceJoint2D>());
    var first = Assert.Single(middle.connectedBody.GetComponents<DistanceJoint2D>());
    // The first link hangs from no body; its anchor is the start point's world position (-1, 2).
    Assert.Null(first.connectedBody);
    Assert.Equal(new Vector2(-1, 2), first.connectedAnchor);
    var b = bounds(rope);
    // The mesh must reach from the start at x -1 to the end at x 6, and up to the start's y of 2.
    Assert.True(b.min.x < -0.9f && b.max.x > 5.9f && b.max.y > 1.9f, $"{b}");
  }

  [Fact]
  public void wavyMeshSpansTheSurfaceBetweenItsLines() {
    var water = new GameObject("water");
    Host.build(() => {
      Ferr2D_Path line(string n, float z, float y) {
        var p = new GameObject(n).AddComponent<Ferr2D_Path>();
        p.transform.position = new Vector3(0, 0, z);
        p.pathVerts = new List<Vector2> { new Vector2(0, y), new Vector2(5, y), new Vector2(10, y) };
        return p;
      }
      var w = water.AddComponent<WavyMeshGenerator>();
      w.lines = new[] { line("front", 0, 0), line("back", 4, 2) };
      w.segmentsZ = 4;
    });
    var mesh = water.GetComponent<MeshFilter>().sharedMesh;
    near(new Vector3(0, 0, 0), mesh.bounds.min);
    near(new Vector3(10, 2, 4), mesh.bounds.max);
    // segmentsZ 4 gives 5 rows of 13 vertices. The 12 × 4 quads between them each take two
    // triangles of three indices.
    Assert.Equal(13 * 5, mesh.vertexCount);
    Assert.Equal(12 * 4 * 6, mesh.triangles.Length);
    // Every index must point at one of the 65 vertices.
    Assert.All(mesh.triangles, i => Assert.InRange(i, 0, 13 * 5 - 1));
  }

  [Fact]
  public void hillGeneratorLaysCoinsInGroupsAlongItsHill() {
    var coin = Host.prefab("coin");
    var hill = new GameObject("hill");
    HillGenerator h = null;
    Host.build(() => {
      h = hill.AddComponent<HillGenerator>();
      h.scale = new Vector2(2, 3); h.size = 10; h.vars = new[] { new Vector3(0.5f, 0.3f, 2) };
      h.coinPrefab = coin; h.coinOffset = 1.5f; h.coinSpacing = 1; h.coinInterval = 5; h.coinCount = 2;
    });
    Host.step();
    var coins = Host.allObjects().Where(g => g.name == "coin(Clone)").Select(g => g.transform.position).ToArray();
    // Coins come in groups of coinCount 2, spaced coinSpacing 1 apart, with groups starting at x
    // 5, 12 and 19.
    Assert.Equal(new[] { 5f, 6, 12, 13, 19, 20 }, coins.Select(p => p.x));
    // Each coin sits coinOffset 1.5 above the hill: hillFunction at x divided by the x scale 2,
    // times the y scale 3.
    Assert.All(coins, p => Assert.Equal((float)h.hillFunction(p.x / 2) * 3 + 1.5f, p.y, 3));
    // At least one coin is off the flat 1.5, so the hill really bends under them.
    Assert.Contains(coins, p => System.Math.Abs(p.y - 1.5f) > 0.1f);
  }
}
