/*
 * Drives a full run through its opening screens into a level, then builds a speech bubble and a
 * trigger zone inside Host.build and steps the host clock around the car's entry. The zone's
 * trigger component holds the bubble and a close event whose calls the test counts. The asserts
 * check that the bubble stays hidden until the car enters, slows the car, types its text a
 * character at a time, hides after a hold, and closes only once.
 */
using Assets.Code;
using Assets.Code.Screens;
using Assets.Code.Triggers;
using DG.Tweening;
using Player;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;

/// <summary>A speech bubble that stops the car in a level and types its text for the child to read.</summary>
public class TextBubbleTests : LevelTest {
  [Fact]
  public void bubbleStopsTheCarTypesItsTextThenClosesOnce() {
    var run = Run.start();
    // Clicks the three screens in this order; if a click fails, the message names the screen left
    // open.
    foreach (var name in new[] { "agree", "confirm", "start" }) Assert.True(run.click(name), $"{name} on {run.openScreen}");
    Physics2D.gravity = Vector2.zero; // the car stays on its flat road
    var car = PlayScreen.carInstance.__unsafeGetValue.body;
    car.gameObject.layer = (int) unity_setting_handles.Layers.Body; // as the car prefab's body is
    GameObject bubble = new GameObject("bubble"), zone = new GameObject("zone");
    Text text = null;
    var closed = 0;
    Host.build(() => {
      var b = bubble.AddComponent<TextBubbleBinding>();
      text = b.text = new GameObject("text").AddComponent<Text>();
      text.text = "Hi!";
      b.popupAnim = bubble.AddComponent<DOTweenAnimation>();
      b.popupAnim.duration = 0.3f;
      zone.AddComponent<BoxCollider2D>().isTrigger = true;
      var t = zone.AddComponent<TextBubbleOnTrigger>();
      // The trigger's fields are set by name, so these strings must match the component's field
      // names.
      TestUtil.set(t, "textBubble", b);
      var e = new UnityEvent();
      e.AddListener(() => closed++);
      TestUtil.set(t, "onClose", e);
    });
    Host.step();
    Assert.False(bubble.activeSelf);
    car.velocity = new Vector2(8, 0);
    Host.trigger(zone, car.gameObject);
    Assert.True(bubble.activeSelf);
    // Entering clears the text, so typing starts from nothing.
    Assert.Equal("", text.text);
    Host.stepSeconds(0.25f);
    // Within 0.25 s the car's forward speed of 8 must drop to below 1.
    Assert.InRange(car.velocity.x, 0, 1);
    Assert.Equal("H", text.text);
    Host.stepSeconds(0.1f);
    Assert.Equal("Hi", text.text);
    Host.stepSeconds(0.1f);
    Assert.Equal("Hi!", text.text);
    // Once the full text is shown, the bubble stays up for over a second and is gone within
    // another half second.
    Host.stepSeconds(1);
    Assert.True(bubble.activeSelf);
    Host.stepSeconds(0.5f);
    Assert.False(bubble.activeSelf);
    Assert.Equal(1, closed);
    // A second entry after closing does not open the bubble again.
    Host.trigger(zone, car.gameObject);
    Assert.False(bubble.activeSelf);
  }
}
