/*
 * Builds a crate with 10 hp, a 0.5 s cooldown between hits and a health bar set through its
 * option's serialized fields. It also gives the crate an empty array of the private AtHealth type
 * and a death event that freezes its body. The test damages the crate inside and past the
 * cooldown, then checks the bar's scale and that the body no longer moves after death.
 */
using System;
using System.Reflection;
using Assets.MiniScripts.Util;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.unity_serialization;
using UnityEngine;
using Xunit;

/// <summary>Objects with hit points.</summary>
public class HealthTests : LevelTest {
  [Fact]
  public void objectHealthShrinksItsBarIgnoresHitsInTheCooldownAndFiresDeath() {
    var crate = new GameObject("crate");
    var bar = new GameObject("bar");
    ObjectHealthManager health = null;
    Host.build(() => {
      health = crate.AddComponent<ObjectHealthManager>();
      TestUtil.set(health, "maxHp", 10);
      TestUtil.set(health, "delayBetweenHits", 0.5f);
      var option = new UnityOptionTransform();
      TestUtil.set(option, "_isSome", true);
      TestUtil.set(option, "_value", bar.transform);
      TestUtil.set(health, "healthBar", option);
      // AtHealth is a private nested type, so an empty array of it is made by reflection.
      TestUtil.set(health, "atHealthEvents", Array.CreateInstance(typeof(ObjectHealthManager).GetNestedType("AtHealth", BindingFlags.NonPublic), 0));
      var freeze = add(crate, "Assets.MiniScripts.CodeEvents.SetRigidbody2DConstraints");
      TestUtil.set(freeze, "body", body(crate));
      foreach (var f in new[] { "xPos", "yPos", "zRot" }) TestUtil.set(freeze, f, true);
      TestUtil.set(health, "onDeath", new[] { (CodeEvent)freeze });
    });
    Host.stepSeconds(1);
    health.AddHealth(-3);
    health.AddHealth(-3);
    // The second hit lands inside the cooldown and is ignored. 10 - 3 leaves 7 of 10 hp, so the
    // bar is at 0.7 and the body is not yet frozen.
    Assert.Equal(0.7f, bar.transform.localScale.x, 3);
    Assert.Equal(RigidbodyConstraints2D.None, crate.GetComponent<Rigidbody2D>().constraints);
    Host.stepSeconds(1);
    health.AddHealth(-7);
    // Past the cooldown, 7 damage takes the 7 hp left to 0, and the bar to 0.
    Assert.Equal(0f, bar.transform.localScale.x, 3);
    crate.GetComponent<Rigidbody2D>().velocity = new Vector2(3, 3);
    Host.stepSeconds(1);
    // The death event froze x, y and turning, so the set velocity leaves the crate at the origin.
    near(Vector3.zero, crate.transform.position);
  }
}
