/*
 * Tests components that fire events: a collision filter by tag, an enter-and-exit trigger that
 * deals damage, an ID lookup that runs events registered on other objects, and a toggle that
 * alternates two event lists to start and stop a looping sound. Components named by string are
 * created with add and configured through TestUtil.set, so a renamed type or field breaks these
 * tests at run time, not at compile time. The spinner helper supplies a RotateRigidBody2D whose
 * angular velocity shows whether an event ran.
 */
using System;
using System.Reflection;
using System.Linq;
using Assets.MiniScripts.Util;
using Assets.modules.code_events_fkr.events;
using Assets.modules.module_sounds;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.unity_serialization;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>Components that run code events: on touch by tagged objects, by switches and by reference.</summary>
public class CodeEventTests : LevelTest {
  [Fact]
  public void collisionWithTheTaggedObjectRunsItsEventsOnce() {
    // The coin's tag is not the tagMask "fire", so only the torch should count.
    GameObject post = new GameObject("post"), coin = new GameObject("coin") { tag = "coin" }, torch = new GameObject("torch") { tag = "fire" };
    var mill = new GameObject("windmill");
    var rang = 0;
    Host.build(() => {
      foreach (var g in new[] { post, coin, torch }) g.AddComponent<BoxCollider2D>();
      var spin = spinner(mill, 2);
      var on = post.AddComponent<UnityEventOnCollisionTag>();
      TestUtil.set(on, "tagMask", "fire");
      TestUtil.set(on, "codeEvent", new[] { (CodeEvent)spin });
      on.onCollision = new UnityEvent();
      on.onCollision.AddListener(() => rang++);
    });
    Host.step();
    var rb = mill.GetComponent<Rigidbody2D>();
    Host.collide(post, coin);
    Assert.Equal(0, rang);
    Assert.Equal(0f, rb.angularVelocity);
    // Two collisions with the torch run the UnityEvent and the spin impulse only once.
    Host.collide(post, torch);
    Host.collide(post, torch);
    Assert.Equal(1, rang);
    var spun = rb.angularVelocity;
    Assert.True(spun > 0);
    // The angular velocity is unchanged a second later, so the impulse is not applied again on
    // later steps.
    Host.stepSeconds(1);
    Assert.Equal(spun, rb.angularVelocity);
  }

  [Fact]
  public void tagEnterExitDamagesEachTaggedObjectThatEntersAndSignalsItsExit() {
    GameObject spikes = new GameObject("spikes"), gate = new GameObject("gate");
    GameObject crate(string n) {
      var c = new GameObject(n) { tag = "crate" };
      var bar = new GameObject(n + " bar");
      bar.transform.parent = c.transform;
      var h = c.AddComponent<ObjectHealthManager>();
      // With maxHp 10 and damageToDeal 3, one hit leaves 7/10, shown as an x scale of 0.7 on the
      // bar child.
      TestUtil.set(h, "maxHp", 10);
      var option = new UnityOptionTransform();
      // The option's private fields are set directly so that it holds the bar.
      TestUtil.set(option, "_isSome", true);
      TestUtil.set(option, "_value", bar.transform);
      TestUtil.set(h, "healthBar", option);
      // The nested AtHealth type is non-public, so its empty array is made by reflection.
      TestUtil.set(h, "atHealthEvents", Array.CreateInstance(typeof(ObjectHealthManager).GetNestedType("AtHealth", BindingFlags.NonPublic), 0));
      c.AddComponent<BoxCollider2D>();
      return c;
    }
    GameObject a = null, b = null, ball = new GameObject("ball");
    var exits = 0;
    Host.build(() => {
      a = crate("a"); b = crate("b");
      ball.AddComponent<BoxCollider2D>();
      spikes.AddComponent<BoxCollider2D>().isTrigger = true;
      var hurt = add(spikes, "Assets.MiniScripts.CodeEventsGO.DealDamageObjectHealthManager");
      TestUtil.set(hurt, "damageToDeal", 3);
      var on = spikes.AddComponent<UnityEventOnTagEnterExit>();
      // With onlyOnce false, every tagged object that enters is damaged, not just the first.
      on.tagMask = "crate"; on.onlyOnce = false;
      TestUtil.set(on, "codeEventCollisionOnEnter", new[] { (CodeEventGameObject)hurt });
      var exit = new UnityEvent();
      exit.AddListener(() => exits++);
      TestUtil.set(on, "unityEventOnEnter", new UnityEvent());
      TestUtil.set(on, "unityEventOnExit", exit);
      gate.AddComponent<BoxCollider2D>().isTrigger = true;
      var once = gate.AddComponent<UnityEventOnTagEnterExit>();
      once.tagMask = "crate";
      TestUtil.set(once, "unityEventOnEnter", new UnityEvent());
      TestUtil.set(once, "unityEventOnExit", exit);
    });
    Host.step();
    float hp(GameObject c) => c.transform.GetChild(0).localScale.x;
    // The untagged ball takes no damage, and its exit is not signalled.
    Host.trigger(spikes, ball);
    Host.trigger(spikes, a);
    Host.step();
    // Crates a and b enter in different steps and each ends at 0.7, so every tagged entry deals
    // damage once.
    Host.trigger(spikes, b);
    Assert.Equal(0.7f, hp(a), 3);
    Assert.Equal(0.7f, hp(b), 3);
    Host.triggerExit(spikes, ball);
    Assert.Equal(0, exits);
    Host.triggerExit(spikes, a);
    // The spikes and the gate share the same exit event, so exits counts signals from both
    // triggers.
    Assert.Equal(1, exits);
    // A one-shot trigger signals the first tagged object's exit, then nothing more.
    foreach (var c in new[] { a, b }) { Host.trigger(gate, c); Host.triggerExit(gate, c); }
    // The total of 2 is the spikes' exit for a plus the gate's single exit.
    Assert.Equal(2, exits);
  }

  /// <summary>
  /// Adds a RotateRigidBody2D that applies the given torque to go's body as an impulse.
  /// </summary>
  static Component spinner(GameObject go, float torque) {
    var spin = add(go, "Assets.MiniScripts.CodeEvents.RotateRigidBody2D");
    TestUtil.set(spin, "body", body(go));
    TestUtil.set(spin, "rotation", torque);
    TestUtil.set(spin, "mode", ForceMode2D.Impulse);
    return spin;
  }

  [Fact]
  public void doReferenceEventRunsTheEventsOfItsIdOnly() {
    GameObject button = new GameObject("button"), mill1 = new GameObject("mill1"), mill2 = new GameObject("mill2");
    CodeEvent press = null;
    Host.build(() => {
      // Each mill registers a spinner under its own ID; pressing ID 2 must spin mill2 and leave
      // mill1 at rest.
      foreach (var (g, id) in new[] { (mill1, 1), (mill2, 2) }) {
        var r = add(g, "Assets.MiniScripts.Util.ReferenceEvent");
        TestUtil.set(r, "ID", id);
        TestUtil.set(r, "codeEvent", new[] { (CodeEvent)spinner(g, 2) });
      }
      press = (CodeEvent)add(button, "Assets.MiniScripts.CodeEvents.DoReferenceEvent");
      TestUtil.set(press, "ID", 2);
    });
    press.onEvent();
    Assert.Equal(0f, mill1.GetComponent<Rigidbody2D>().angularVelocity);
    Assert.True(mill2.GetComponent<Rigidbody2D>().angularVelocity > 0);
  }

  [Fact]
  public void toggleEventSwitchesALoopingSoundOnAndOff() {
    var radio = new GameObject("radio");
    Component toggle = null;
    Host.build(() => {
      var song = ScriptableObject.CreateInstance<ContinuousSoundInfo>();
      // The clip is 3 s long, so a sound still playing after 5 s shows that it loops.
      TestUtil.set(song, "_clip", new AudioClip { length = 3 });
      TestUtil.set(song, "_volume", 0.5f);
      var player = radio.AddComponent<ContinuousSoundPlayer>();
      TestUtil.set(player, "_sound", song);
      var on = radio.AddComponent<CodeEventStartContinuousSound>();
      var volume = new UnityOptionFloat();
      TestUtil.set(volume, "_isSome", true);
      // The start event's 0.6 scales the sound's own 0.5 to the 0.3 asserted below.
      TestUtil.set(volume, "_value", 0.6f);
      TestUtil.set(on, "player", player);
      TestUtil.set(on, "volume", volume);
      var off = radio.AddComponent<CodeEventStopContinuousSound>();
      TestUtil.set(off, "player", player);
      toggle = add(radio, "Assets.MiniScripts.Util.ToggleEvent");
      TestUtil.set(toggle, "first", new CodeEvent[] { on });
      TestUtil.set(toggle, "second", new CodeEvent[] { off });
    });
    // DoToggleEvent is invoked by reflection; successive calls alternate between the first and
    // second lists, starting with first.
    void flip() => toggle.GetType().GetMethod("DoToggleEvent").Invoke(toggle, null);
    AudioSource source() => radio.GetComponent<AudioSource>();
    // The AudioSource appears only once the start event first runs.
    Assert.Null(source());
    flip();
    Assert.True(source().isPlaying);
    Assert.Equal(0.3f, source().volume, 3);
    Host.stepSeconds(5);
    Assert.True(source().isPlaying);
    flip();
    Assert.False(source().isPlaying);
    flip();
    Assert.True(source().isPlaying);
  }
}
