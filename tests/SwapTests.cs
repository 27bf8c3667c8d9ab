using System.Linq;
using Assets.Code;
using Code.AssetSwappers;
using UnityEngine;
using Xunit;
using static Assets.Code.WorldBindingLevelPart;

/// <summary>Props that take their look from the world's level part, so one level dresses up for each world.</summary>
public class SwapTests : LevelTest {
  static GameObject[] props<T>(int n, string type, System.Action<WorldBindingLevelPart> fill) where T : Component {
    var lp = ScriptableObject.CreateInstance<WorldBindingLevelPart>();
    fill(lp);
    var gos = Enumerable.Range(0, n).Select(i => new GameObject("prop" + i)).ToArray();
    Host.build(() => {
      TestUtil.set(new GameObject("Level").AddComponent<Level>(), "_worldBindingLp", lp);
      foreach (var g in gos) TestUtil.set(g.AddComponent<T>(), "type", type);
    });
    return gos;
  }

  [Fact]
  public void spriteSwapShowsOneOfItsTypesSpritesFromTheLevelPart() {
    var pines = new[] { "pine", "fir" }.Select(n => { var s = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero); s.name = n; return s; }).ToArray();
    var trees = props<SpriteSwap>(20, "tree", lp => lp.assetSwapSprites.Add("tree", new SpriteArray { array = pines }));
    var shown = trees.Select(g => g.GetComponent<SpriteRenderer>().sprite).ToArray();
    Assert.All(shown, s => Assert.Contains(s, pines));
    Assert.Equal(2, shown.Distinct().Count());
  }

  [Fact]
  public void prefabSwapPutsACopyOfOneOfItsTypesPrefabsInsideItself() {
    var hut = Host.prefab("hut", g => { g.transform.position = new Vector3(5, 5, 0); g.transform.localScale = new Vector3(2, 2, 1); });
    var houses = props<PrefabSwap>(1, "house", lp => lp.assetSwapPrefabs.Add("house", new PrefabArray { array = new[] { hut } }));
    var spot = houses[0].transform;
    spot.position = new Vector3(30, 2, 0);
    var copy = Assert.Single(spot.Cast<Transform>());
    Assert.Equal("hut(Clone)", copy.name);
    near(new Vector3(30, 2, 0), copy.position);
    near(Vector3.one, copy.localScale);
  }
}
