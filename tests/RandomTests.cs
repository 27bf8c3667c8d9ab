/*
 * Checks random decoration components by their spread over many objects. many creates n objects
 * first, then adds the component to each inside one Host.build. The tests count outcomes against
 * wide bounds, so ordinary random variation still passes.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Components that vary a level's decorations at random.</summary>
public class RandomTests : LevelTest {
  static GameObject[] many(int n, System.Action<GameObject> add) {
    var gos = Enumerable.Range(0, n).Select(i => new GameObject("prop" + i)).ToArray();
    Host.build(() => { foreach (var g in gos) add(g); });
    return gos;
  }

  [Fact]
  public void randomToggleKeepsAboutItsProbabilityOfObjects() {
    // Expected about 100 × 0.3 = 30 active; the range 15 to 45 allows random spread.
    var gos = many(100, g => g.AddComponent<RandomToggle>().randomProbability = 0.3f);
    Assert.InRange(gos.Count(g => g.activeSelf), 15, 45);
  }

  [Fact]
  public void randomSizeScalesEachObjectEquallyOnAllAxesWithinItsRange() {
    var gos = many(20, g => { var r = g.AddComponent<RandomSize>(); r.StartSize = 1; r.EndSize = 3; });
    foreach (var s in gos.Select(g => g.transform.localScale)) {
      Assert.InRange(s.x, 1f, 3f);
      Assert.True(s.x == s.y && s.y == s.z, $"{s} is not uniform");
    }
    // More than 10 distinct scales among 20 objects shows the sizes vary rather than sharing one
    // value.
    Assert.True(gos.Select(g => g.transform.localScale.x).Distinct().Count() > 10);
  }

  [Fact]
  public void toggleSpriteRendererFlipsSomeSpritesAtRandomAndFlipsOnRequest() {
    var gos = many(20, g => g.AddComponent<ToggleSpriteRenderer>().randomFlip = ToggleSpriteRenderer.RandomFlip.True);
    var sprites = gos.Select(g => g.GetComponent<SpriteRenderer>()).ToArray();
    Assert.Contains(sprites, s => s.flipX);
    Assert.Contains(sprites, s => !s.flipX);
    var flipped = sprites[0].flipX;
    // ToggleX inverts whatever flip was chosen at random; ToggleY turns on a Y flip that started
    // off.
    gos[0].GetComponent<ToggleSpriteRenderer>().ToggleX();
    gos[0].GetComponent<ToggleSpriteRenderer>().ToggleY();
    Assert.Equal(!flipped, sprites[0].flipX);
    Assert.True(sprites[0].flipY);
  }
}
