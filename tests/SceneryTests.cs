/*
 * Builds small scenes by hand to check scenery components; several are added by type name and
 * configured through TestUtil.set on their fields. Each test creates objects inside Host.build,
 * then steps frames and reads back transforms, meshes, materials or event counts. It covers a path
 * spawner placing scaled trees, wind-swayed sprite meshes fed by a manager, random material
 * choice, an accelerating move with an arrival event, and random prop flips.
 */
using System.Collections.Generic;
using System.Linq;
using Assets;
using Assets.Code.Utils;
using UnityEngine;
using Xunit;

/// <summary>Scenery that a level scatters, sways in the wind, dresses at random or flies to a place.</summary>
public class SceneryTests : LevelTest {
  /// <summary>
  /// The pivot sits at the bottom centre, so a sprite's bounds begin at y 0 and its size follows
  /// the texture's width and height.
  /// </summary>
  static Sprite sprite(string n, int w, int h) { var s = Sprite.Create(new Texture2D(w, h), new Rect(0, 0, w, h), new Vector2(0.5f, 0)); s.name = n; return s; }

  [Fact]
  public void paralaxSpawnerScattersScaledPropsAlongItsPathDeeperWhenBigger() {
    var tree = Host.prefab("tree");
    var spawner = new GameObject("spawner");
    Host.build(() => {
      spawner.transform.position = new Vector3(0, 0, 5);
      var path = new GameObject("path").AddComponent<Ferr2D_Path>();
      // Two segments: along x from 0 to 60 at y 0, then up x = 60 from y 0 to 40.
      path.pathVerts = new List<Vector2> { new Vector2(0, 0), new Vector2(60, 0), new Vector2(60, 40) };
      var s = add(spawner, "Assets.MiniScripts.Util.ParalaxGOSpawner");
      TestUtil.set(s, "pathToSpawnOn", path);
      TestUtil.set(s, "objectPool", new[] { tree });
      // A zero random z offset leaves depth to depend on scale alone.
      TestUtil.set(s, "randomZoffsetTo", 0f);
    });
    var trees = spawner.transform.Cast<Transform>().ToList();
    Assert.True(trees.Count >= 5, $"{trees.Count} trees");
    Assert.All(trees, t => {
      var p = t.position;
      // Each tree lies on one of the two segments, and none lies within the first 2 units of the
      // path.
      Assert.True(p.y == 0 && p.x > 2 && p.x < 60 || System.Math.Abs(p.x - 60) < 1e-3 && p.y > 0 && p.y < 40, $"{p} off the path");
      Assert.InRange(t.localScale.x, 1f, 3f);
      // Depth grows by 0.01 per unit of scale above 1, starting from the spawner's z of 5; a scale
      // of 3 gives 5.02.
      Assert.Equal(5 + (t.localScale.x - 1) * 0.01f, p.z, 4);
    });
    var xs = trees.Where(t => t.position.y == 0).Select(t => t.position.x).ToArray();
    // Neighbouring trees on the flat segment lie 2.5 to 20 units apart.
    Assert.All(xs.Zip(xs.Skip(1), (a, b) => b - a), d => Assert.InRange(d, 2.5f, 20f));
  }

  [Fact]
  public void windySpritesShowARandomSpriteAsAMeshSwayingByHeightInTheManagersWind() {
    var sprites = new[] { sprite("bush", 100, 200), sprite("grass", 300, 50) };
    var bushes = Enumerable.Range(0, 12).Select(i => new GameObject("bush" + i)).ToArray();
    Host.build(() => {
      var m = new GameObject("wind").AddComponent<WindySpriteManager>();
      (m.amplitude, m.speed) = (0.4f, 2);
      foreach (var b in bushes) TestUtil.set(add(b, "Assets.MiniScripts.Util.RandomWindySprite"), "sprites", sprites);
    });
    Host.step();
    var chosen = bushes.Select(b => b.GetComponent<WindySprite>().sprite).ToArray();
    // Twelve bushes choosing from two sprites should use both.
    Assert.Equal(2, chosen.Distinct().Count());
    foreach (var b in bushes) {
      var mesh = b.GetComponent<MeshFilter>().sharedMesh;
      var bounds = b.GetComponent<WindySprite>().sprite.bounds;
      near((Vector2)bounds.min, (Vector2)mesh.bounds.min); near((Vector2)bounds.max, (Vector2)mesh.bounds.max);
      var sway = mesh.vertices.Zip(mesh.colors32, (v, c) => (v.y, r: (int)c.r)).ToArray();
      // The red vertex colour is the sway weight: 254 to 255 above the sprite's vertical centre
      // and 0 at or below it, so only the upper half moves.
      Assert.All(sway, s => Assert.InRange(s.r, s.y > bounds.center.y ? 254 : 0, s.y > bounds.center.y ? 255 : 0));
      var mat = b.GetComponent<MeshRenderer>().sharedMaterial;
      Assert.Equal("Sprites/Windy", mat.shader.name);
      // The material carries the manager's amplitude and speed.
      Assert.Equal(0.4f, mat.GetFloat("_amplitude"));
      Assert.Equal(2f, mat.GetFloat("_speed"));
    }
  }

  [Fact]
  public void randomMaterialDressesEachObjectInOneOfItsMaterials() {
    // Materials with a null shader serve only as distinct identities to pick from.
    var mats = new[] { "red", "green" }.Select(n => new Material((Shader)null) { name = n }).ToArray();
    var rs = Enumerable.Range(0, 16).Select(i => new GameObject("roof" + i).AddComponent<MeshRenderer>()).ToArray();
    Host.build(() => { foreach (var r in rs) TestUtil.set(r.gameObject.AddComponent<RandomMaterial>(), "choices", mats); });
    Assert.All(rs, r => Assert.Contains(r.sharedMaterial, mats));
    Assert.Equal(2, rs.Select(r => r.sharedMaterial).Distinct().Count());
  }

  [Fact]
  public void moveTowardsAnimationSpeedsUpToItsPlaceAndSignalsOnceOnArrival() {
    var bird = new GameObject("bird");
    var arrived = 0;
    Host.build(() => {
      var nest = new GameObject("nest").transform;
      nest.position = new Vector3(10, 0, 0);
      var m = add(bird, "Assets.MiniScripts.MagicForfest.MoveTowardsAnimation");
      TestUtil.set(m, "moveTo", nest);
      TestUtil.set(m, "bounds", 0.1f);
      TestUtil.set(m, "speed", 6f);
      TestUtil.set(m, "acceleration", 1f);
      var e = new UnityEngine.Events.UnityEvent();
      e.AddListener(() => arrived++);
      TestUtil.set(m, "afterReached", e);
    });
    Host.step(5);
    // After 5 frames the bird is at 1.5, and after 10 at 5.5; the second five frames cover 4
    // units, which shows the speed growing.
    Assert.Equal(1.5f, bird.transform.position.x, 3);
    Host.step(5);
    Assert.Equal(5.5f, bird.transform.position.x, 3);
    Assert.Equal(0, arrived);
    Host.stepSeconds(1);
    near(new Vector3(10, 0, 0), bird.transform.position);
    // Arrival is signalled once, even after the bird stays at the nest for further frames.
    Assert.Equal(1, arrived);
  }

  [Fact]
  public void toggleAnimationTurnsAboutItsShareOfPropsOverOnTheirAxis() {
    var props = Enumerable.Range(0, 60).Select(i => new GameObject("fern" + i)).ToArray();
    // "+" separates the enclosing type from its nested enum in a reflection type name.
    var type = typeof(RandomMaterial).Assembly.GetType("Assets.Textures.Props.Prehistoric.miniScripts.ToggleAnimation+FlipType");
    Host.build(() => {
      foreach (var (g, i) in props.Select((g, i) => (g, i))) {
        var t = add(g, "Assets.Textures.Props.Prehistoric.miniScripts.ToggleAnimation");
        TestUtil.set(t, "percentage", 0.3f);
        TestUtil.set(t, "randomFlipType", System.Enum.Parse(type, i < 30 ? "FlipX" : "FlipY"));
      }
    });
    Host.step();
    // A prop counts as turned when its forward axis now points to negative z.
    var turned = props.Select(g => g.transform.rotation * Vector3.forward).Select(f => f.z < 0).ToArray();
    // Expected about 60 × 0.3 = 18 turned; the range 6 to 34 allows spread.
    Assert.InRange(turned.Count(t => t), 6, 34);
    // Turned FlipX props keep their up axis, so they turned about y; turned FlipY props keep their
    // right axis, so they turned about x.
    Assert.All(props.Take(30).Where((g, i) => turned[i]), g => near(Vector3.up, g.transform.up));
    Assert.All(props.Skip(30).Where((g, i) => turned[30 + i]), g => near(Vector3.right, g.transform.right));
  }
}
