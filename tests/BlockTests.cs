/*
 * Checks three block behaviours. A Block snaps to a BlockGridManager cell and frees it when
 * deactivated. BlockOrderInLayer turns grid position and size into a sorting order.
 * BlockLightManager tints each BlockLight near the car's body by its distance. The last two tests
 * set private fields by name through TestUtil.set, so those names must match the components.
 */
using System.Linq;
using Assets.Code.Blocks;
using Assets.Code.Screens;
using com.beltelor.LORVARELLib.Data;
using Player;
using UnityEngine;
using Xunit;

/// <summary>The block world: blocks on a grid, drawn in grid order and lit by the car.</summary>
public class BlockTests : LevelTest {
  [Fact]
  public void blocksSnapToTheirGridCellAndFreeItWhenTheyGo() {
    // The grid is disposed in finally, so it is released even when an assertion throws.
    var grid = BlockGridManager.createInstance(2, 1);
    try {
      GameObject a = new GameObject("dirt"), b = new GameObject("stone");
      Host.build(() => {
        (a.transform.position, b.transform.position) = (new Vector3(3.8f, 1.2f), new Vector3(4.3f, 0.9f));
        a.AddComponent<Block>();
      });
      Host.step(2);
      // Block a, placed at (3.8, 1.2), is moved to (4, 1), and the grid reports cell (2, 1) as
      // taken.
      near(new Vector3(4, 1), a.transform.position);
      Assert.True(grid.isPositionTaken(new Point2D(2, 1)));
      b.AddComponent<Block>();
      Host.step(2);
      // Block b falls in the cell that a already holds, so it keeps its placed position instead of
      // snapping.
      near(new Vector3(4.3f, 0.9f), b.transform.position);
      a.SetActive(false);
      // Deactivating a frees the cell at once, without a step.
      Assert.False(grid.isPositionTaken(new Point2D(2, 1)));
    } finally { grid.Dispose(); }
  }

  [Fact]
  public void blockOrderInLayerDrawsHigherRowsAndLaterColumnsOnTop() {
    // Expected orders are 2004, 2007 and 3000. The block in row 9 sorts above both blocks in row
    // 6, and in row 6 the block at x 6, the only one with placement set, draws on top.
    var order = new[] { new Vector3(4, 6), new Vector3(6, 6), new Vector3(0, 9) }.Select(p => {
      var go = new GameObject("block");
      go.transform.position = p;
      var sr = go.AddComponent<SpriteRenderer>();
      var o = go.AddComponent<Code.Blocks.BlockOrderInLayer>();
      TestUtil.set(o, "sprites", new[] { sr });
      TestUtil.set(o, "width", 2); TestUtil.set(o, "height", 3); TestUtil.set(o, "placement", p.x == 6);
      o.setOrderInLayer();
      return sr.sortingOrder;
    }).ToArray();
    Assert.Equal(new[] { 2004, 2007, 3000 }, order);
  }

  [Fact]
  public void blockLightsTintBlocksNearTheCarByDistance() {
    var run = Run.start();
    foreach (var name in new[] { "agree", "confirm", "start" }) Assert.True(run.click(name), $"{name} on {run.openScreen}");
    // Zero gravity and zeroed velocities keep the car where carPosition was read, so each dx stays
    // as set.
    Physics2D.gravity = Vector2.zero;
    foreach (var rb in Object.FindObjectsOfType<Rigidbody2D>()) rb.velocity = Vector2.zero;
    var carPosition = PlayScreen.carInstance.__unsafeGetValue.body.transform.position;
    var g = new Gradient { colorKeys = new[] { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.black, 1) } };
    // With lightDistance 10 and renderDistance 30, dx 0 keeps baseColor (1, 1, 0.5), and dx 5,
    // halfway along the gradient, gives (0.5, 0.5, 0.25). dx 20 is past lightDistance and turns
    // black, while dx 40 is past renderDistance and keeps its red.
    var sprites = new[] { 0f, 5, 20, 40 }.Select(dx => {
      var go = new GameObject("block");
      go.transform.position = carPosition + new Vector3(dx, 0);
      var sr = go.AddComponent<SpriteRenderer>();
      sr.color = Color.red;
      var l = add(go, "Assets.Code.Blocks.BlockLight");
      TestUtil.set(l, "sprites", new[] { sr });
      TestUtil.set(l, "baseColor", new Color(1, 1, 0.5f));
      return sr;
    }).ToArray();
    var m = add(new GameObject("lights"), "Assets.Code.Blocks.BlockLightManager");
    TestUtil.set(m, "colorGradient", g);
    TestUtil.set(m, "lightDistance", 10f);
    TestUtil.set(m, "renderDistance", 30f);
    Host.step();
    // Colors are compared by the length of their Vector4 difference, with a 0.02 tolerance.
    void same(Color e, Color a) => Assert.True(((Vector4)(e - a)).magnitude < 0.02f, $"expected {e}, got {a}");
    same(new Color(1, 1, 0.5f), sprites[0].color);
    same(new Color(0.5f, 0.5f, 0.25f), sprites[1].color);
    same(Color.black, sprites[2].color);
    Assert.Equal(Color.red, sprites[3].color);
  }
}
