/*
 * Builds sprites, materials and renderers inside Host.build, adds one look-changing component to
 * each, and steps the host to check colours or texture settings. The tests cover an animated
 * material shared by torches with the same source material and a flash on a sprite's alpha. They
 * also cover copying one sprite's alpha to others, a random alpha for each sprite, and picking one
 * active object from a list after one entry is removed.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Components that change how a level's sprites and materials look.</summary>
public class VisualTests : LevelTest {
  /// <summary>
  /// Makes a sprite renderer on a new object and gives it a starting colour.
  /// </summary>
  static SpriteRenderer sprite(string name, Color c) {
    var sr = new GameObject(name).AddComponent<SpriteRenderer>();
    sr.color = c;
    return sr;
  }

  [Fact]
  public void animatedStepsEachMaterialThroughItsSixteenTilesAtThirtyFramesASecond() {
    Material fire = new Material((Shader)null) { name = "fire" }, smoke = new Material((Shader)null) { name = "smoke" };
    var gos = Enumerable.Range(0, 3).Select(i => new GameObject("torch" + i)).ToArray();
    Host.build(() => {
      var mats = new[] { fire, fire, smoke };
      for (var i = 0; i < 3; i++) { gos[i].AddComponent<MeshRenderer>().sharedMaterial = mats[i]; gos[i].AddComponent<Animated>(); }
    });
    Host.step(10);
    var shown = gos.Select(g => g.GetComponent<Renderer>().sharedMaterial).ToArray();
    // Torches with the same source material share one animated copy, and the source's own offset
    // is left at zero.
    Assert.Same(shown[0], shown[1]);
    Assert.NotSame(fire, shown[0]);
    Assert.Equal(Vector2.zero, fire.mainTextureOffset);
    foreach (var m in new[] { shown[0], shown[2] }) {
      // A tile size of 0.25 each way fits a 4 by 4 grid of 16 tiles; the offset is the tile
      // reached after ten steps.
      near(new Vector2(0.25f, 0.5f), m.mainTextureOffset);
      near(new Vector2(0.25f, 0.25f), m.mainTextureScale);
    }
  }

  [Fact]
  public void lighteningFlashesTheSpriteUpAndFadesItOutOnRequest() {
    var flash = sprite("flash", new Color(1, 0.9f, 0));
    Lightening l = null;
    Host.build(() => { l = flash.gameObject.AddComponent<Lightening>(); l.lighteningStartTime = 100; l.lighteningEndTime = 50; });
    Host.step(5);
    // Before any request, the sprite is fully transparent.
    Assert.Equal(0f, flash.color.a);
    l.DoLightening();
    Host.step(5);
    // Five steps after the request, alpha is about halfway up.
    Assert.InRange(flash.color.a, 0.45f, 0.55f);
    var alphas = Enumerable.Range(0, 40).Select(_ => { Host.step(); return flash.color.a; }).ToArray();
    // Within the next 40 steps, alpha peaks near 1 and falls back to about 0.
    Assert.True(alphas.Max() >= 0.99f, $"peak {alphas.Max()}");
    Assert.InRange(alphas.Last(), -0.05f, 0.001f);
    Host.step(10);
    Assert.InRange(flash.color.a, -0.05f, 0.001f);
    // Only alpha changes; the green of 0.9 is kept.
    Assert.Equal(0.9f, flash.color.g);
  }

  [Fact]
  public void spriteAlphaIsCopiedToTheOtherSpritesKeepingTheirColour() {
    var ghost = sprite("ghost", new Color(1, 1, 1, 0.3f));
    var parts = new[] { sprite("head", Color.red), sprite("tail", Color.blue) };
    Host.build(() => ghost.gameObject.AddComponent<SpriteAToOtherSprites>().sprites = parts);
    Host.step();
    // The ghost's alpha of 0.3 replaces each part's alpha, and each part keeps its own RGB.
    Assert.Equal(new Color(1, 0, 0, 0.3f), parts[0].color);
    Assert.Equal(new Color(0, 0, 1, 0.3f), parts[1].color);
    ghost.color = new Color(1, 1, 1, 0.8f);
    Host.step();
    // A later change to the ghost's alpha is copied on the next step.
    Assert.Equal(0.8f, parts[1].color.a);
  }

  [Fact]
  public void randomTransparencyGivesEachSpriteItsOwnAlphaInRange() {
    var srs = Enumerable.Range(0, 20).Select(i => sprite("cloud" + i, Color.red)).ToArray();
    Host.build(() => { foreach (var s in srs) { var r = s.gameObject.AddComponent<RandomTransparency>(); r.randomFrom = 0.2f; r.randomTo = 0.6f; } });
    foreach (var c in srs.Select(s => s.color)) {
      // Alpha is already set by the end of the build, within 0.2 to 0.6, and red stays unchanged.
      Assert.InRange(c.a, 0.2f, 0.6f);
      Assert.Equal((1f, 0f, 0f), (c.r, c.g, c.b));
    }
    // More than 10 different values among 20 sprites shows that each sprite draws its own.
    Assert.True(srs.Select(s => s.color.a).Distinct().Count() > 10);
  }

  [Fact]
  public void randomSelectObjectShowsOneObjectAndNeverARemovedOne() {
    var items = new[] { "a", "b", "c" }.Select(n => new GameObject(n)).ToArray();
    var picker = new GameObject("picker");
    RandomSelectObject r = null;
    Host.build(() => (r = picker.AddComponent<RandomSelectObject>()).objects = items);
    // The object named b is taken out of the choices.
    r.RemoveElement("b");
    items[1].SetActive(false);
    var seen = new bool[3];
    for (var i = 0; i < 30; i++) {
      // Turning the picker off and on makes it pick again, and exactly one object is active after
      // each pick.
      picker.SetActive(false); picker.SetActive(true);
      Assert.Single(items, g => g.activeSelf);
      for (var j = 0; j < 3; j++) seen[j] |= items[j].activeSelf;
    }
    // Over 30 picks, both a and c show up and b never does.
    Assert.Equal(new[] { true, false, true }, seen);
  }
}
