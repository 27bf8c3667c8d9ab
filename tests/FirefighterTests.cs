/*
 * Builds a monkey with a child cannon and a fire 3 units away with child flames, wiring them
 * together by reflection. The test then triggers the monkey against the fire and follows the
 * fire's 1 s lifeTime. Before that time runs out the water sprays and the flames still burn; once
 * it has passed, the fire is out and the monkey turns back onto the Enemy layer and drives away.
 */
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>The firefighter level's monkey truck, which drives to a fire, sprays it out and drives back.</summary>
public class FirefighterTests : LevelTest {
  [Fact]
  public void monkeySpraysTheFireItMeetsUntilItIsOutThenTurnsBack() {
    GameObject monkey = new GameObject("monkey"), nozzle = new GameObject("cannon"), fire = new GameObject("fire"), flames = new GameObject("flames");
    ParticleSystem water = null, burning = null;
    // outs counts how often fireExtinguished is raised, which must be exactly once.
    var outs = 0;
    Host.build(() => {
      nozzle.transform.parent = monkey.transform;
      monkey.AddComponent<BoxCollider2D>().isTrigger = true;
      var cannon = add(nozzle, "Assets.Code.Firefighters.FirefighterCannon");
      TestUtil.set(cannon, "waterParticles", water = nozzle.AddComponent<ParticleSystem>());
      var m = add(monkey, "Assets.Code.Firefighters.FirefighterMonkey");
      TestUtil.set(m, "body", body(monkey));
      TestUtil.set(m, "cannon", cannon);
      TestUtil.set(m, "walkDistanceFromFire", 5f);
      fire.transform.position = new Vector3(3, 0, 0);
      fire.AddComponent<BoxCollider2D>().isTrigger = true;
      flames.transform.parent = fire.transform;
      burning = flames.AddComponent<ParticleSystem>();
      var f = add(fire, "Assets.Code.Firefighters.FirefighterFire");
      TestUtil.set(f, "lifeTime", 1f);
      var e = new UnityEvent();
      e.AddListener(() => outs++);
      TestUtil.set(f, "fireExtinguished", e);
    });
    Host.step();
    Assert.False(water.emission.enabled);
    Host.trigger(monkey, fire);
    Host.stepSeconds(0.7f);
    Assert.True(water.emission.enabled);
    // At 0.7 s, before the 1 s lifeTime ends, the flames still emit at a rate between 1 and 9.9.
    Assert.InRange(burning.emission.rateOverTime.constantMax, 1f, 9.9f);
    Assert.Equal(1f, monkey.transform.localScale.x);
    // By 1.9 s the lifetime has passed. The event has fired once, the flames and water have
    // stopped, the fire's collider is off, and the monkey is flipped to face back on the Enemy
    // layer.
    Host.stepSeconds(1.2f);
    Assert.Equal(1, outs);
    Assert.Equal(0f, burning.emission.rateOverTime.constantMax);
    Assert.False(fire.GetComponent<Collider2D>().enabled);
    Assert.False(water.emission.enabled);
    Assert.Equal(-1f, monkey.transform.localScale.x);
    Assert.Equal((int)unity_setting_handles.Layers.Enemy, monkey.layer);
    Host.stepSeconds(1);
    // A second later the monkey is moving left at more than 1 unit per second.
    Assert.True(monkey.GetComponent<Rigidbody2D>().velocity.x < -1);
  }
}
