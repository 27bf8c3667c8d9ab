/*
 * Holds the shared base class for hand-built scene tests, together with tests for props that move,
 * spin, push, scatter, squash or animate themselves. LevelTest resets the Host world in its
 * constructor and, when xUnit disposes the test class, fails the test if any exception was
 * recorded, so every derived test runs against an empty world and must finish without errors. The
 * assembly attribute turns off parallel runs, because Host.reset clears the single world that
 * every test uses. Tests build their objects inside Host.build, then advance the world with
 * Host.step or Host.stepSeconds and check transforms and bodies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Utils;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world: tests take turns.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty world, as a fresh scene load, and ends with no exception thrown in a message.</summary>
public abstract class LevelTest : IDisposable {
  /// <summary>
  /// Runs before each test because xUnit makes a new instance of the class for each one.
  /// </summary>
  protected LevelTest() => Host.reset();
  /// <summary>
  /// Runs after each test, so an exception raised in any message or update of that test fails it
  /// even when all its assertions passed.
  /// </summary>
  public void Dispose() => Assert.Empty(Host.exceptions);
  /// <summary>Adds a game component that is internal to the game's assembly.</summary>
  protected static Component add(GameObject go, string type) => go.AddComponent(typeof(RandomSize).Assembly.GetType(type, true));
  /// <summary>
  /// Compares the distance between the two vectors, so the tolerance bounds the error of all three
  /// axes together, not of each axis on its own.
  /// </summary>
  protected static void near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f) =>
    Assert.True((expected - actual).magnitude <= tolerance, $"expected {expected}, got {actual}");
  /// <summary>
  /// Reuses an existing Rigidbody2D or adds one, and turns gravity off so that bodies in these
  /// tests move only through the forces and velocities they are given.
  /// </summary>
  protected static Rigidbody2D body(GameObject go) {
    var rb = go.GetComponent<Rigidbody2D>() ?? go.AddComponent<Rigidbody2D>();
    rb.gravityScale = 0;
    return rb;
  }
}

/// <summary>Props that move, spin, push or squash themselves.</summary>
public class PropsTests : LevelTest {
  [Fact]
  public void acceleratingRotationStartsSlowReachesFullSpeedAndResets() {
    // At 90 degrees per second, the first second turns only 5 to 15 degrees, so the speed ramps
    // up; twenty seconds later a one-second span turns 89 to 91 degrees, the full rate, and reset
    // puts the local rotation back to the 30 degrees set at build time.
    AccelaratingRotateAnimation spin = null;
    var wheel = new GameObject("wheel");
    Host.build(() => {
      wheel.transform.localRotation = Quaternion.Euler(0, 0, 30);
      spin = wheel.AddComponent<AccelaratingRotateAnimation>();
      spin.rotation = new Vector3(0, 0, 90);
    });
    var start = wheel.transform.rotation;
    Host.stepSeconds(1);
    var firstSecond = Quaternion.Angle(start, wheel.transform.rotation);
    Assert.InRange(firstSecond, 5f, 15f);
    Host.stepSeconds(20);
    var before = wheel.transform.rotation;
    Host.stepSeconds(1);
    Assert.InRange(Quaternion.Angle(before, wheel.transform.rotation), 89f, 91f);
    spin.reset();
    Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0, 0, 30), wheel.transform.localRotation), 1);
  }

  [Fact]
  public void moveAnimationMovesAlongItsOwnAxesEachFrameOrFixedStep() {
    // The cloud is turned by 90 degrees, so its local movement (2, 0, 0) per second comes out as
    // (0, 2, 0) in the world; the bird moves on fixed updates, and both reach their full
    // per-second amount after one second.
    var cloud = new GameObject("cloud");
    var bird = new GameObject("bird");
    Host.build(() => {
      cloud.transform.rotation = Quaternion.Euler(0, 0, 90);
      TestUtil.set(cloud.AddComponent<MoveAnimation>(), "movement", new Vector3(2, 0, 0));
      var m = bird.AddComponent<MoveAnimation>();
      TestUtil.set(m, "movement", new Vector3(0, -1, 0));
      TestUtil.set(m, "updateOn", MoveAnimation.UpdateOn.FIXED_UPDATE);
    });
    Host.stepSeconds(1);
    near(new Vector3(0, 2, 0), cloud.transform.position);
    near(new Vector3(0, -1, 0), bird.transform.position);
  }

  [Fact]
  public void leafRollsWithItsBodysVelocity() {
    // Velocity 3 times speed 10 gives about 30 degrees in one second, and transform.up stays where
    // it was, so the leaf spins about its up axis; at zero velocity it does not turn at all.
    var leaf = new GameObject("leaf");
    Rigidbody2D rb = null;
    Host.build(() => {
      rb = body(leaf);
      var r = leaf.AddComponent<RotateLeaf>();
      r.body = rb; r.speed = 10;
    });
    Host.step();
    var start = leaf.transform.rotation;
    rb.velocity = new Vector2(3, 0);
    Host.stepSeconds(1);
    Assert.InRange(Quaternion.Angle(start, leaf.transform.rotation), 29f, 31f);
    near(start * Vector3.up, leaf.transform.up);
    rb.velocity = Vector2.zero;
    var still = leaf.transform.rotation;
    Host.stepSeconds(1);
    Assert.Equal(0f, Quaternion.Angle(still, leaf.transform.rotation));
  }

  [Fact]
  public void continuousForcePushesABodyAndTheLimitedOneStopsAtItsSpeed() {
    // With the default mass of 1 and no gravity, a push of 2 gives a velocity of 2 after one
    // second and a distance of about ½ · 2 · 1² = 1, hence the checks above 0.9; the capped body
    // must stay between 1 and 1.05.
    var cart = new GameObject("cart");
    var capped = new GameObject("capped");
    Host.build(() => {
      TestUtil.set(cart.AddComponent<ContinuousForce>(), "movement", new Vector2(2, 0));
      body(cart);
      var c = capped.AddComponent<ContinuousForceWithLimit>();
      TestUtil.set(c, "movement", new Vector2(2, 0));
      TestUtil.set(c, "speedLimit", 1f);
      body(capped);
    });
    Host.stepSeconds(1);
    Assert.InRange(cart.GetComponent<Rigidbody2D>().velocity.x, 1.99f, 2.01f);
    Assert.True(cart.transform.position.x > 0.9f);
    Host.stepSeconds(1);
    Assert.InRange(capped.GetComponent<Rigidbody2D>().velocity.x, 1f, 1.05f);
  }

  [Fact]
  public void putRandomly3DScattersCopiesInsideThePrismAndRebuildsOnReenable() {
    // Twenty copies must land inside the box spanned by corner, forward (10 along x), side (5
    // along y) and up (2 along z); the y scale is 1 + x / 10, so a rock at x = 5 gets 1.5, and the
    // x scale has the same size with either sign, so both mirrored and unmirrored rocks must
    // appear.
    var rock = Host.prefab("rock", g => g.AddComponent<SpriteRenderer>());
    var field = new GameObject("field");
    Host.build(() => {
      Transform point(string n, Vector3 p) { var t = new GameObject(n).transform; t.position = p; return t; }
      var put = field.AddComponent<PutRandomly3D>();
      put.prefabs = new[] { rock }; put.count = 20; put.forwardScaleFactor = 1;
      put.corner = point("corner", Vector3.zero); put.forward = point("forward", new Vector3(10, 0, 0));
      put.side = point("side", new Vector3(0, 5, 0)); put.up = point("up", new Vector3(0, 0, 2));
    });
    Host.step();
    var rocks = field.transform.Cast<Transform>().ToList();
    Assert.Equal(20, rocks.Count);
    foreach (var r in rocks) {
      var p = r.position;
      Assert.True(p.x >= 0 && p.x <= 10 && p.y >= 0 && p.y <= 5 && p.z >= 0 && p.z <= 2, $"{p} outside");
      Assert.Equal(1 + p.x / 10, r.localScale.y, 3);
      Assert.Equal(r.localScale.y, Math.Abs(r.localScale.x), 3);
      Assert.NotNull(r.GetComponent<SpriteRenderer>());
    }
    Assert.Contains(rocks, r => r.localScale.x < 0);
    Assert.Contains(rocks, r => r.localScale.x > 0);
    field.SetActive(false); field.SetActive(true);
    Host.step();
    Assert.Equal(20, field.transform.childCount);
    // Reenabling the field keeps the count at twenty, and Unity's object check is false for each
    // old rock, so all of them were destroyed and replaced.
    Assert.DoesNotContain(rocks, r => r);
  }

  [Fact]
  public void scaleOnTouchSquashesWhileTouchedByMaskedLayersThenEasesBack() {
    // The mask takes only layer 8, so the wheel on layer 9 leaves the sprite at (2, 2, 1); the
    // car's touch multiplies it by touchScale axis by axis, (2, 2, 1) × (1.5, 0.5, 1) = (3, 1, 1),
    // and two seconds later, with no further collision, it is back within 0.01 of the original.
    var bush = new GameObject("bush");
    var sprite = new GameObject("sprite");
    GameObject car = new GameObject("car") { layer = 8 }, wheel = new GameObject("wheel") { layer = 9 };
    Host.build(() => {
      sprite.transform.parent = bush.transform;
      sprite.transform.localScale = new Vector3(2, 2, 1);
      bush.AddComponent<BoxCollider2D>();
      car.AddComponent<BoxCollider2D>(); wheel.AddComponent<BoxCollider2D>();
      var s = add(bush, "Assets.Code.Utils.ScaleOnTouch");
      TestUtil.set(s, "objectToScale", sprite.transform);
      TestUtil.set(s, "touchScale", new Vector3(1.5f, 0.5f, 1));
      TestUtil.set(s, "mask", (LayerMask)(1 << 8));
    });
    Host.step();
    Host.collide(bush, wheel);
    Host.step(3);
    near(new Vector3(2, 2, 1), sprite.transform.localScale);
    Host.collide(bush, car);
    Host.step();
    near(new Vector3(3, 1, 1), sprite.transform.localScale);
    Host.stepSeconds(2);
    near(new Vector3(2, 2, 1), sprite.transform.localScale, 0.01f);
  }

  [Fact]
  public void animateSpritesCyclesItsSpritesAtItsPace() {
    // The test adds no SpriteRenderer itself, so the one read from the torch comes with the
    // AnimateSprites component; a sprite is recorded only when it differs from the last one
    // recorded, so the expected list is a, b, c and then a again.
    var sprites = new[] { "a", "b", "c" }.Select(n => { var s = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), Vector2.zero); s.name = n; return s; }).ToArray();
    var torch = new GameObject("torch");
    Host.build(() => {
      var a = add(torch, "Assets.Textures.Props.Zombie_Race.miniScripts.AnimateSprites");
      TestUtil.set(a, "sprites", sprites);
      TestUtil.set(a, "seconds", 0.2f);
    });
    var shown = new List<Sprite>();
    var sr = torch.GetComponent<SpriteRenderer>();
    for (var i = 0; i < 60; i++) {
      Host.step();
      if (sr.sprite != null && (shown.Count == 0 || shown[shown.Count - 1] != sr.sprite)) shown.Add(sr.sprite);
    }
    Assert.Equal(new[] { sprites[0], sprites[1], sprites[2], sprites[0] }, shown);
  }
}
