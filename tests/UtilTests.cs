/*
 * Each test builds one helper component on bare game objects inside Host.build. It then steps the
 * host clock, presses or collides objects, and checks transforms, bodies, renderers or particle
 * systems. The helpers covered are a blinker that cycles through its intervals, a hinge motor that
 * turns to an angle, and X freezing driven by a UnityEvent. The rest are per-axis velocity
 * capping, a rock removed after it hits ground, an explosive barrel's burst, a spinner that is
 * pressed and let go, and a particle pool.
 */
using System.Linq;
using Assets.Code;
using Assets.Code.Utils;
using UnityEngine;
using Xunit;

/// <summary>Helpers that scenes put on props: blinking, bodies, motors, explosions, pools and touch toys.</summary>
public class UtilTests : LevelTest {
  [Fact]
  public void toggleRepeatedlyBlinksItsObjectAtItsIntervalsOnlyWhileEnabled() {
    var lamp = new GameObject("lamp");
    var blinker = new GameObject("blinker");
    ToggleRepeatedlyWhileEnabled t = null;
    Host.build(() => {
      t = blinker.AddComponent<ToggleRepeatedlyWhileEnabled>();
      // The intervals alternate: the lamp is first toggled off at 0.5 s, then back on 1 s later,
      // at 1.5 s.
      t.intervals = new[] { 0.5f, 1f }; t.objectToToggle = lamp;
    });
    Host.stepSeconds(0.45f);
    Assert.True(lamp.activeSelf);
    Host.stepSeconds(0.1f);
    Assert.False(lamp.activeSelf);
    Host.stepSeconds(0.9f);
    Assert.False(lamp.activeSelf);
    Host.stepSeconds(0.1f);
    Assert.True(lamp.activeSelf);
    // Disabling the blinker stops the toggling and leaves the lamp as it is, switched on.
    t.enabled = false;
    Host.stepSeconds(3);
    Assert.True(lamp.activeSelf);
  }

  [Fact]
  public void jointMotorTargetTurnsTheHingedArmToItsTargetAngle() {
    var post = new GameObject("post");
    var arm = new GameObject("arm");
    Host.build(() => {
      body(post).isKinematic = true;
      body(arm);
      var j = arm.AddComponent<HingeJoint2D>();
      j.connectedBody = post.GetComponent<Rigidbody2D>();
      // Half a second in, the arm is only part way (z between 20 and 30); once settled, a target
      // of -45 reads as a z angle of 45 on the arm.
      arm.AddComponent<JointMotorTarget>().targetAngle = -45;
    });
    Host.stepSeconds(0.5f);
    Assert.InRange(arm.transform.eulerAngles.z, 20f, 30f);
    Host.stepSeconds(4);
    Assert.Equal(45f, arm.transform.eulerAngles.z, 0);
  }

  [Fact]
  public void rigidbodyHelperFreezesAndFreesTheBodysSlideOnRequest() {
    var cart = new GameObject("cart");
    Rigidbody2DUnityEventHelper helper = null;
    // The body's velocity of (2, -1) is set before the helper is added.
    Host.build(() => { body(cart).velocity = new Vector2(2, -1); helper = cart.AddComponent<Rigidbody2DUnityEventHelper>(); });
    var stop = new UnityEngine.Events.UnityEvent<bool>();
    stop.AddListener(helper.freezePositionX);
    // With X frozen for one second, x stays at 0 while y moves the set one unit down.
    stop.Invoke(true);
    Host.stepSeconds(1);
    Assert.Equal(0f, cart.transform.position.x);
    Assert.InRange(cart.transform.position.y, -1.05f, -0.95f);
    stop.Invoke(false);
    // Freeing X does not bring back the lost speed, so the test sets a new velocity.
    cart.GetComponent<Rigidbody2D>().velocity = new Vector2(2, 0);
    Host.stepSeconds(1);
    Assert.InRange(cart.transform.position.x, 1.95f, 2.05f);
  }

  [Fact]
  public void limitVelocityCapsOnlySpeedsAboveItsLimit() {
    var ball = new GameObject("ball");
    Host.build(() => { body(ball).velocity = new Vector2(7, -10); TestUtil.set(add(ball, "Assets.MiniScripts.Util.RigidBody2DLimitVelocity"), "velocityLimit", new Vector2(5, 3)); });
    Host.step(2);
    // x of 7 is above the limit of 5 and is cut to 5; y of -10 is not above 3, so it is kept.
    near(new Vector3(5, -10), ball.GetComponent<Rigidbody2D>().velocity);
  }

  [Fact]
  public void destroyOnCollisionWithGroundPuffsSmokeAndGoesAfterItsDelay() {
    GameObject prefab(string n) => Host.prefab(n, g => g.AddComponent<ParticleSystem>());
    // WaterSplash gets a splash prefab and a smoke prefab, each with a particle system, before the
    // rock is built.
    WaterSplash.init(prefab("splash"), prefab("smoke"));
    // The car is on layer 8 and the ground on layer 10; only the ground hit starts the countdown
    // here.
    GameObject rock = new GameObject("rock"), car = new GameObject("car") { layer = 8 }, ground = new GameObject("ground") { layer = 10 };
    Host.build(() => {
      foreach (var g in new[] { rock, car, ground }) g.AddComponent<BoxCollider2D>();
      rock.transform.position = new Vector3(2, 1, 0);
      add(rock, "Assets.Code.Utils.DestroyOnCollisionWithGround");
    });
    Host.step();
    Host.collide(rock, car);
    // Hitting the car starts nothing, and the rock survives two seconds.
    Host.stepSeconds(2);
    Assert.True(rock);
    Host.collide(rock, ground);
    Host.stepSeconds(0.9f);
    Assert.True(rock);
    // The rock is destroyed between 0.9 s and 1.1 s after hitting the ground.
    Host.stepSeconds(0.2f);
    Assert.False(rock);
    // Exactly one smoke clone exists; it sits at the rock's position and has live particles.
    var smoke = Host.allObjects().Single(g => g.name == "smoke(Clone)");
    near(new Vector3(2, 1, 0), smoke.transform.position);
    Assert.True(smoke.GetComponent<ParticleSystem>().particleCount > 0);
  }

  [Fact]
  public void explosiveBarrelBurstsAndHidesItsSpriteWhenShown() {
    var boom = new GameObject("boom");
    boom.SetActive(false);
    ParticleSystem fire = null;
    SpriteRenderer sprite = null;
    Host.build(() => {
      fire = boom.AddComponent<ParticleSystem>();
      // The system is stopped at build time, so any later playing must come from the barrel.
      fire.Stop();
      sprite = boom.AddComponent<SpriteRenderer>();
      var b = boom.AddComponent<ExplosiveBarrel>();
      b.renderer = sprite; b.particles = fire;
    });
    Host.step();
    Assert.False(fire.isPlaying);
    // Activating the object starts the burst right away, with no step in between.
    boom.SetActive(true);
    Assert.True(fire.isPlaying);
    Assert.True(sprite.enabled);
    Host.stepSeconds(0.15f);
    // The sprite is hidden before 0.15 s have passed.
    Assert.False(sprite.enabled);
  }

  [Fact]
  public void uiRotationSpinsUpWhileHeldAndSlowsToAStop() {
    var wheel = new GameObject("wheel");
    Host.build(() => { var r = wheel.AddComponent<UIRotation>(); r.maxRotationSpeed = 1; r.rampUpSpeed = 2; });
    Host.stepSeconds(1);
    // Without a press, the wheel does not turn.
    Assert.Equal(Quaternion.identity, wheel.transform.rotation);
    Host.press(wheel);
    Host.stepSeconds(1);
    var a = wheel.transform.rotation;
    Host.stepSeconds(0.25f);
    // After a one-second press at ramp speed 2, a quarter second turns about 90°, so 360° a second
    // at maxRotationSpeed 1.
    Assert.InRange(Quaternion.Angle(a, wheel.transform.rotation), 88f, 92f);
    Host.release(wheel);
    Host.stepSeconds(0.6f);
    var b = wheel.transform.rotation;
    Host.step();
    // It has stopped 0.6 s after release, so one more step turns it by nothing.
    Assert.Equal(0f, Quaternion.Angle(b, wheel.transform.rotation));
  }

  [Fact]
  public void pooledParticlesBurstWhereAskedAndGoBackToThePool() {
    var prefab = Host.prefab("sparks", g => {
      g.AddComponent<ParticleSystem>();
      // Each emit call gives out 7 particles.
      TestUtil.set(g.AddComponent<PooledParticles>(), "particlesToEmit", 7);
    }).GetComponent<PooledParticles>();
    Host.step();
    prefab.emit(new Vector3(4, 2, 0), Quaternion.Euler(0, 0, 90));
    var sparks = Host.allObjects().Single(g => g.name == "sparks(Clone)");
    Assert.True(sparks.activeInHierarchy);
    near(new Vector3(4, 2, 0), sparks.transform.position);
    // The clone keeps an identity rotation even though emit was passed a 90° turn.
    Assert.Equal(Quaternion.identity, sparks.transform.rotation);
    Assert.Equal(7, sparks.GetComponent<ParticleSystem>().particleCount);
    Host.stepSeconds(1.1f);
    // After about a second, the clone is switched off back into the pool, and the next emit
    // switches the same clone on again.
    Assert.False(sparks.activeInHierarchy);
    prefab.emit(Vector3.zero, Quaternion.identity);
    Assert.True(sparks.activeInHierarchy);
  }
}
