/*
 * Exercises five car-prefab components on objects built in code. These are the enemy-collision
 * disabler that trades the car's floaters for trigger colliders, cargo settling in a tipping
 * truck, wheel sprites copying the wheels' rotation, mud particles at a wheel's ground contact,
 * and animator speed taken from wheel spin. Time advances through Host.step and Host.stepSeconds,
 * so the expectations are in simulated steps or seconds.
 */
using Assets.Code.Cars;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using Xunit;

/// <summary>Parts that car prefabs carry beside the car itself (layer 8 is the car's body, 13 an enemy).</summary>
public class CarPartsTests : LevelTest {
  [Fact]
  public void collisionWithEnemyDisablerLetsAStuckCarPassThroughUntilItIsClear() {
    // The trigger object starts inactive; the disabler is expected to switch it on only while the
    // car passes through an enemy.
    GameObject car = new GameObject("car") { layer = 8 }, floaters = new GameObject("floaters"), ghosts = new GameObject("triggers"), zombie = new GameObject("zombie") { layer = 13 };
    Host.build(() => {
      ghosts.SetActive(false);
      foreach (var g in new[] { car, ghosts, zombie }) g.AddComponent<BoxCollider2D>();
      ghosts.GetComponent<BoxCollider2D>().isTrigger = true;
      var d = car.AddComponent<CollisionWithEnemyDisabler>();
      (d.body, d.floaters, d.triggers) = (body(car), floaters, body(ghosts));
      (d.collisionFrames, d.disabledFrames) = (3, 5);
    });
    Host.step();
    Host.collide(car, zombie);
    // With collisionFrames 3, two steps of contact leave the floaters on, and the third step turns
    // them off and the triggers on.
    Host.step(2);
    Assert.True(floaters.activeSelf);
    Host.step();
    Assert.False(floaters.activeSelf);
    Assert.True(ghosts.activeSelf);
    // The solid contact ends, but the trigger still overlaps the zombie, so the floaters stay off
    // even after 0.5 s.
    Host.collisionExit(car, zombie);
    Host.trigger(ghosts, zombie);
    Host.stepSeconds(0.5f);
    Assert.False(floaters.activeSelf);
    // Once the trigger no longer touches an enemy, the floaters come back within 0.04 s and the
    // triggers switch off.
    Host.triggerExit(ghosts, zombie);
    Host.stepSeconds(0.04f);
    Assert.True(floaters.activeSelf);
    Assert.False(ghosts.activeSelf);
  }

  [Fact]
  public void carCargoFallsToTheBedAndSlidesToTheWallTheTruckTipsTowards() {
    GameObject truck = new GameObject("truck"), crate = new GameObject("crate");
    Host.build(() => {
      crate.transform.SetParent(truck.transform, false);
      TestUtil.set(crate.AddComponent<Code.Cars.CarCargo>(), "collisionBox", new Rect(0, 0, 4, 2));
    });
    // collisionBox is a 4 by 2 rect. After 0.1 s the crate has started to fall, and a second later
    // it rests at local y -0.5.
    Host.stepSeconds(0.1f);
    Assert.InRange(crate.transform.localPosition.y, -0.1f, -0.01f);
    Host.stepSeconds(1);
    near(new Vector3(0, -0.5f, 0), crate.transform.localPosition);
    // Turning the truck 90 degrees about z makes the crate slide along its local x to -1.5.
    truck.transform.position = new Vector3(10, 3, 0);
    truck.transform.rotation = Quaternion.Euler(0, 0, 90);
    Host.stepSeconds(1);
    near(new Vector3(-1.5f, 0, 0), crate.transform.localPosition);
  }

  [Fact]
  public void bodyWheelsInitializerTurnsTheBodysWheelSpritesWithTheWheels() {
    GameObject car = new GameObject("car"), left = new GameObject("wheelL"), right = new GameObject("wheelR");
    var sprites = new[] { new GameObject("l1").transform, new GameObject("l2").transform, new GameObject("r").transform };
    Code.CarVisuals.BodyWheelsInitializer init = null;
    Host.build(() => {
      init = car.AddComponent<Code.CarVisuals.BodyWheelsInitializer>();
      TestUtil.set(init, "leftWheels", new[] { sprites[0], sprites[1] });
      TestUtil.set(init, "rightWheels", new[] { sprites[2] });
    });
    // init runs after build, with the wheel transforms wrapped as options.
    init.init(F.some(left.transform), F.some(right.transform));
    left.transform.localRotation = Quaternion.Euler(0, 0, 40);
    right.transform.localRotation = Quaternion.Euler(0, 0, -70);
    Host.step();
    Assert.Equal(40f, sprites[0].localEulerAngles.z, 2);
    Assert.Equal(40f, sprites[1].localEulerAngles.z, 2);
    // The right wheel's -70 degrees reads back as 290, since localEulerAngles gives angles from 0
    // to 360.
    Assert.Equal(290f, sprites[2].localEulerAngles.z, 2);
  }

  [Fact]
  public void wheelParticlesThrowMudAtTheContactWhileTheSpinningWheelTouchesMud() {
    GameObject car = new GameObject("car"), wheel = new GameObject("wheel"), mud = new GameObject("mud") { layer = 10 }, rock = new GameObject("rock");
    Transform fx = new GameObject("fx").transform, inner = new GameObject("inner").transform;
    ParticleSystem ps = null;
    Host.build(() => {
      inner.SetParent(fx);
      ps = inner.gameObject.AddComponent<ParticleSystem>();
      wheel.transform.position = new Vector3(2, 0, 0);
      wheel.AddComponent<CircleCollider2D>().radius = 0.5f;
      (mud.transform.position, mud.AddComponent<BoxCollider2D>().size) = (new Vector3(0, -1, 0), new Vector2(20, 1));
      rock.AddComponent<BoxCollider2D>();
      var j = wheel.AddComponent<HingeJoint2D>();
      j.connectedBody = body(car);
      // At -360 degrees a second and emmisionRate 0.1, the expected emission rate is 36.
      body(wheel).angularVelocity = -360;
      var p = add(car, "Assets.Code.Cars.WheelParticles");
      // Only layer 10 is in layerMask, so contact with the rock on the default layer emits
      // nothing, while contact with the mud emits.
      foreach (var (f, v) in new (string, object)[] { ("wheelJoint", j), ("particlesParent", fx), ("wheelParticles", ps), ("particlesInner", inner),
        ("layerMask", (LayerMask)(1 << 10)), ("emmisionRate", 0.1f), ("rotationForward", new Vector3(0, 0, 30)) }) TestUtil.set(p, f, v);
    });
    Host.step();
    Host.collide(wheel, rock);
    Host.step();
    Assert.False(ps.emission.enabled);
    Host.collide(wheel, mud);
    Host.step();
    Assert.True(ps.emission.enabled);
    Assert.Equal(36f, ps.emission.rateOverTime.constantMax, 0);
    // The effect sits at the wheel's lowest point: centre (2, 0) minus radius 0.5, which is also
    // the top edge of the mud box.
    near(new Vector3(2, -0.5f, 0), fx.position);
    Assert.Equal(30f, inner.localEulerAngles.z, 2);
    // Without a new collision the contact lapses within two steps, and emission stops.
    Host.step(2);
    Assert.False(ps.emission.enabled);
  }

  [Fact]
  public void carAnimatorPlaysAtTheWheelsSpinCappedAndStopsWhenReleased() {
    var car = Object.Instantiate(Player.Cars.car());
    car.init(true, Option<Assets.Code.WorldBinding.PlayerHp>.None, Option<Assets.Code.BaseCar.CarInitData>.None, new Assets.Code.Models.LevelNumber(1));
    var a = new GameObject("sprites").AddComponent<Assets.Code.CarVisuals.CarAnimationWithAnimator>();
    a.animator = a.gameObject.AddComponent<Animator>();
    (a.animatorSpeedRatio, a.animationMaxSpeed, a.stopAnimationWhenReleased) = (0.01f, 5, true);
    float speed(float spin, Assets.Code.BaseCar.DriveMode mode) {
      car.leftWheel.angularVelocity = spin;
      a.update(car, null, mode, 0);
      return a.animator.GetFloat("speed");
    }
    Assert.Equal(3f, speed(-300, Assets.Code.BaseCar.DriveMode.AccelerateForward), 3);
    Assert.Equal(5f, speed(-900, Assets.Code.BaseCar.DriveMode.AccelerateForward), 3);
    Assert.Equal(0f, speed(-300, Assets.Code.BaseCar.DriveMode.Nothing));
    // In menus the animator runs at speed 1 regardless of wheel spin.
    a.inMenuUpdate();
    Assert.Equal(1f, a.animator.GetFloat("speed"));
  }
}
