/*
 * Checks components that put objects into the level by counting prefab clones: one spawns on
 * collision with a tagged object, the other spawns lights when it starts.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Components that put new objects into the level.</summary>
public class SpawnTests : LevelTest {
  /// <summary>
  /// Instances are found by Unity's "(Clone)" suffix on the prefab's name.
  /// </summary>
  static GameObject[] clones(string name) => Host.allObjects().Where(g => g.name == name + "(Clone)").ToArray();

  [Fact]
  public void collisionWithTheTaggedObjectSpawnsOnceAtThePropUnrotated() {
    var flame = Host.prefab("flame");
    var barrel = new GameObject("barrel");
    var coin = new GameObject("coin") { tag = "coin" };
    var torch = new GameObject("torch") { tag = "fire" };
    Host.build(() => {
      barrel.transform.position = new Vector3(3, 1, 0);
      barrel.transform.rotation = Quaternion.Euler(0, 0, 45);
      foreach (var g in new[] { barrel, coin, torch }) g.AddComponent<BoxCollider2D>();
      var s = barrel.AddComponent<OnCollisionTagSpawn>();
      s.tagMask = "fire"; s.objectToSpawn = flame;
    });
    Host.step();
    // The coin's tag does not match "fire", so nothing spawns.
    Host.collide(barrel, coin);
    Assert.Empty(clones("flame"));
    Host.collide(barrel, torch);
    // A second collision with the torch still leaves a single flame.
    Host.collide(barrel, torch);
    var spawned = Assert.Single(clones("flame"));
    near(new Vector3(3, 1, 0), spawned.transform.position);
    // The flame takes the barrel's position but not its 45° rotation.
    Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, spawned.transform.rotation));
  }

  [Fact]
  public void policeLightsSpawnTheirLightsOnStart() {
    var lights = Host.prefab("lights", g => g.AddComponent<SpriteRenderer>());
    var car = new GameObject("police car");
    Host.build(() => car.AddComponent<PoliceLights>().policeLights = lights);
    Host.step(2);
    var spawned = Assert.Single(clones("lights"));
    // The lights are spawned at the root, not under the police car.
    Assert.Null(spawned.transform.parent);
    Assert.NotNull(spawned.GetComponent<SpriteRenderer>());
  }
}
