/*
 * Each test adds a prop component by its type name to fresh game objects inside Host.build, runs
 * one step, feeds collisions through Host.collide and checks what the prop did. The layer masks
 * are bit fields: 1 << 13 selects only layer 13, so the saw matches the zombie but not the car,
 * and 1 << 8 makes the knock-away prop react to the car alone.
 */
using UnityEngine;
using Xunit;

/// <summary>Props that act on what hits them (layer 8 is the car's body, 13 an enemy, 10 the terrain).</summary>
public class CollisionTests : LevelTest {
  [Fact]
  public void destroyCollidingObjectsDestroysOnlyWhatIsOnItsLayers() {
    GameObject saw = new GameObject("saw"), car = new GameObject("car") { layer = 8 }, zombie = new GameObject("zombie") { layer = 13 };
    Host.build(() => {
      foreach (var g in new[] { saw, car, zombie }) g.AddComponent<BoxCollider2D>();
      TestUtil.set(add(saw, "Assets.Textures.Props.Zombie_Race.miniScripts.DestroyCollidingObjects"), "layerMask", (LayerMask)(1 << 13));
    });
    // One step lets the built scene run before any collision is fed in.
    Host.step();
    Host.collide(saw, car);
    Host.collide(saw, zombie);
    // A further step comes before the checks because Unity destroys objects at the end of a frame;
    // a destroyed object converts to false, which Assert.True and Assert.False read.
    Host.step();
    Assert.True(car);
    Assert.False(zombie);
  }

  [Fact]
  public void randomForceOnCollisionKnocksThePropAwayWithPartOfTheCarsSpeed() {
    GameObject zombie = new GameObject("zombie"), car = new GameObject("car") { layer = 8 }, ground = new GameObject("ground") { layer = 10 };
    Host.build(() => {
      foreach (var g in new[] { zombie, car, ground }) g.AddComponent<BoxCollider2D>();
      body(zombie); body(car);
      var k = add(zombie, "Assets.Textures.Props.Zombie_Race.miniScripts.RandomForceOnCollision");
      TestUtil.set(k, "layerMask", (LayerMask)(1 << 8));
      TestUtil.set(k, "inheritVelocity", true);
      TestUtil.set(k, "velocityMultiplierX", 0.5f);
      TestUtil.set(k, "movementFrom", new Vector2(2, 3));
      TestUtil.set(k, "movementTo", new Vector2(4, 5));
      TestUtil.set(k, "torqueFrom", 1f);
      TestUtil.set(k, "torqueTo", 2f);
    });
    Host.step();
    var rb = zombie.GetComponent<Rigidbody2D>();
    Host.collide(zombie, ground);
    // The ground is on layer 10, outside the mask, so the prop stays at rest.
    Assert.Equal(Vector2.zero, rb.velocity);
    car.GetComponent<Rigidbody2D>().velocity = new Vector2(10, 0);
    Host.collide(zombie, car);
    // Expected x: the car's 10 times velocityMultiplierX 0.5 gives 5, plus a random 2 to 4 from
    // movementFrom and movementTo, so 7 to 9. Expected y takes only the random 3 to 5.
    Assert.InRange(rb.velocity.x, 7f, 9f);
    Assert.InRange(rb.velocity.y, 3f, 5f);
    // torqueFrom 1 and torqueTo 2 are both positive, so the spin must be positive.
    Assert.True(rb.angularVelocity > 0);
  }
}
