/*
 * Builds a trigger zone, a car body on layer 8 and a wheel on layer 9, each a 2 kg body with a box
 * collider. Each test adds one trigger component to the zone through setUp before stepping. The
 * tests check that the force trigger acts on the body layer only, along the zone's rotated axis
 * and once per cooldown. They also check that the velocity trigger replaces the car's velocity and
 * that the enable trigger turns on a disabled move animation.
 */
using System;
using Assets.Code.Utils;
using Assets.modules.code_events_fkr.Triggers;
using UnityEngine;
using Xunit;

/// <summary>Trigger zones that act on the car (layer 8 is its body, 9 its wheels) when it drives in.</summary>
public class TriggerTests : LevelTest {
  /// <summary>
  /// These are made in the constructor, so each test gets fresh objects, but their components are
  /// only added inside Host.build.
  /// </summary>
  readonly GameObject zone, car, wheel;

  public TriggerTests() {
    zone = new GameObject("zone"); car = new GameObject("car") { layer = 8 }; wheel = new GameObject("wheel") { layer = 9 };
  }

  /// <summary>
  /// The shared bodies and colliders are added first, then the test's own build, all in the same
  /// Host.build call.
  /// </summary>
  void setUp(Action build) => Host.build(() => {
    zone.AddComponent<BoxCollider2D>().isTrigger = true;
    foreach (var g in new[] { car, wheel }) { body(g).mass = 2; g.AddComponent<BoxCollider2D>(); }
    build();
  });

  [Fact]
  public void forceOnTriggerKicksTheCarBodyAlongTheZoneOncePerCooldown() {
    setUp(() => {
      // Turning the zone 90° makes its local force of (0, 10) point along world (-10, 0).
      zone.transform.rotation = Quaternion.Euler(0, 0, 90);
      var f = add(zone, "Assets.modules.code_events_fkr.Triggers.ForceOnTrigger");
      TestUtil.set(f, "force", new Vector2(0, 10));
      TestUtil.set(f, "forceDirection", Enum.Parse(f.GetType().GetNestedType("ForceMode"), "TRIGGER"));
    });
    Host.step();
    Host.trigger(zone, wheel);
    // This trigger ignores the wheel layer, so the wheel's velocity stays zero.
    near(Vector3.zero, wheel.GetComponent<Rigidbody2D>().velocity);
    Host.trigger(zone, car);
    Host.trigger(zone, car);
    // A kick of 10 on 2 kg gives -5 along x; the second entry comes during the cooldown and adds
    // nothing.
    near(new Vector3(-5, 0), car.GetComponent<Rigidbody2D>().velocity);
    Host.stepSeconds(1.1f);
    Host.trigger(zone, car);
    // After 1.1 s the cooldown has passed, so a new entry adds another -5.
    near(new Vector3(-10, 0), car.GetComponent<Rigidbody2D>().velocity);
  }

  [Fact]
  public void velocityOnTriggerSetsTheCarsVelocity() {
    setUp(() => TestUtil.set(add(zone, "Assets.modules.code_events_fkr.Triggers.VelocityOnTrigger"), "velocity", new Vector2(0, 10)));
    Host.step();
    car.GetComponent<Rigidbody2D>().velocity = new Vector2(5, 0);
    Host.trigger(zone, car);
    // The car's velocity of 5 to the right is replaced, not added to.
    near(new Vector3(0, 10), car.GetComponent<Rigidbody2D>().velocity);
  }

  [Fact]
  public void enableOnTriggerStartsADisabledPropWhenTheCarArrives() {
    var lift = new GameObject("lift");
    setUp(() => {
      var move = lift.AddComponent<MoveAnimation>();
      TestUtil.set(move, "movement", new Vector3(0, 1, 0));
      move.enabled = false;
      zone.AddComponent<EnableOnTrigger>().behaviour = move;
    });
    Host.stepSeconds(1);
    // While the move animation is disabled, the lift stays at the origin.
    near(Vector3.zero, lift.transform.position);
    // The wheel alone is enough to turn it on.
    Host.trigger(zone, wheel);
    Host.stepSeconds(1);
    // One second after being enabled, the lift has moved about its full one unit up.
    Assert.InRange(lift.transform.position.y, 0.95f, 1.05f);
  }
}
