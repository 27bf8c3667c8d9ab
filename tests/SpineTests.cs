/*
 * Checks Spine helper components against a minimal skeleton built from inline JSON. Each test adds
 * a SkeletonRenderer or SkeletonAnimation with that asset, adds the component under test, steps
 * frames, then reads slot colours, the skeleton's colour or track times. The tint components must
 * leave untargeted slots white. The animation tests depend on the durations written into the JSON.
 */
using System.Linq;
using Assets.Code.Spine;
using Spine.Unity;
using UnityEngine;
using Xunit;

/// <summary>Components that tint or animate a Spine skeleton, seen through the skeleton's slots and tracks.</summary>
public class SpineTests : LevelTest {
  static SkeletonDataAsset asset() {
    var a = ScriptableObject.CreateInstance<SkeletonDataAsset>();
    // Three slots: hat, shirt and boots. walk's last key is at 1 s and blink's at 0.5 s, which the
    // track time ranges below rely on.
    a.skeletonJSON = new TextAsset(@"{""slots"": [{""name"": ""hat""}, {""name"": ""shirt""}, {""name"": ""boots""}],
      ""animations"": {""walk"": {""bones"": {""leg"": {""rotate"": [{""time"": 1}]}}}, ""blink"": {""slots"": {""hat"": {""color"": [{""time"": 0.5}]}}}}}");
    return a;
  }
  static Color color(Spine.Slot s) => new Color(s.r, s.g, s.b, s.a);

  [Fact]
  public void slotColorTintsOnlyItsSlot() {
    var pony = new GameObject("pony");
    Host.build(() => {
      pony.AddComponent<SkeletonRenderer>().skeletonDataAsset = asset();
      var c = pony.AddComponent<SpineSlotColor>();
      c.color = Color.red; c.targetSlot = "hat";
    });
    Host.step();
    var sk = pony.GetComponent<SkeletonRenderer>().skeleton;
    Assert.Equal(Color.red, color(sk.FindSlot("hat")));
    // Untargeted slots keep the default white.
    Assert.Equal(Color.white, color(sk.FindSlot("shirt")));
  }

  [Fact]
  public void multipleSlotColorTintsEachOfItsSlots() {
    var pony = new GameObject("pony");
    Host.build(() => {
      pony.AddComponent<SkeletonRenderer>().skeletonDataAsset = asset();
      var c = pony.AddComponent<SpineMultipleSlotColor>();
      c.color = Color.blue; c.targetSlot = new[] { "shirt", "boots" };
    });
    Host.step();
    var sk = pony.GetComponent<SkeletonRenderer>().skeleton;
    Assert.Equal(Color.white, color(sk.FindSlot("hat")));
    Assert.Equal(Color.blue, color(sk.FindSlot("shirt")));
    Assert.Equal(Color.blue, color(sk.FindSlot("boots")));
  }

  [Fact]
  public void spineSpriteColorMakesTheSkeletonFollowTheSpritesTintAndFade() {
    var ghost = new GameObject("ghost");
    var sprite = new GameObject("sprite").AddComponent<SpriteRenderer>();
    Host.build(() => {
      ghost.AddComponent<SkeletonRenderer>().skeletonDataAsset = asset();
      TestUtil.set(ghost.AddComponent<SpineSpriteColor>(), "spriteToGetColorFrom", sprite);
    });
    var sk = ghost.GetComponent<SkeletonRenderer>().skeleton;
    // Two colours, each with its own alpha, show the skeleton follows changes rather than copying
    // once.
    foreach (var c in new[] { new Color(1, 0, 0, 0.5f), new Color(0, 1, 0, 0.2f) }) {
      sprite.color = c;
      Host.step();
      Assert.Equal(c, new Color(sk.r, sk.g, sk.b, sk.a));
    }
  }

  [Fact]
  public void secondTrackPlaysItsLoopAtItsOwnSpeedWhileTheSkeletonAnimates() {
    var pony = new GameObject("pony");
    SkeletonAnimation anim = null;
    SpineAnimationSecondTrack second = null;
    Host.build(() => {
      anim = pony.AddComponent<SkeletonAnimation>();
      anim.skeletonDataAsset = asset(); anim.AnimationName = "walk"; anim.loop = true;
      second = pony.AddComponent<SpineAnimationSecondTrack>();
      second.animation = anim; second.animationName = "blink"; second.timeScale = 0.5f;
    });
    Host.stepSeconds(1);
    // Reflection reads the component's private AnimationState, whose track 0 holds the second
    // animation.
    var track = ((Spine.AnimationState)typeof(SpineAnimationSecondTrack).GetField("state", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(second)).GetCurrent(0);
    Assert.Equal("blink", track.Animation.name);
    Assert.True(track.Loop);
    // At a time scale of 0.5, one second advances the blink track by about 0.5.
    Assert.InRange(track.TrackTime, 0.48f, 0.5f);
    // The main track runs at normal speed, so it is near 1 second.
    Assert.InRange(anim.state.GetCurrent(0).TrackTime, 0.98f, 1f);
    // With the skeleton animation disabled, the second track stops advancing too.
    anim.enabled = false;
    Host.stepSeconds(1);
    Assert.InRange(track.TrackTime, 0.48f, 0.5f);
  }

  [Fact]
  public void changeAnimationOnEnableStartsOneOfItsAnimationsAFrameLater() {
    var zombies = Enumerable.Range(0, 12).Select(i => new GameObject("zombie" + i)).ToArray();
    Host.build(() => {
      foreach (var z in zombies) {
        z.AddComponent<SkeletonAnimation>().skeletonDataAsset = asset();
        TestUtil.set(add(z, "Assets.Textures.Props.Zombie_Race.miniScripts.SpineChangeAnimationOnEnable"), "animationNames", new[] { "walk", "blink" });
      }
    });
    // names is lazy, so each assertion below reads the animation names afresh.
    var names = zombies.Select(z => z.GetComponent<SkeletonAnimation>().AnimationName);
    // Right after build no animation is set yet.
    Assert.All(names, Assert.Null);
    Host.step();
    Assert.All(names, n => Assert.Contains(n, new[] { "walk", "blink" }));
    // Across twelve zombies both names are chosen.
    Assert.Equal(2, names.Distinct().Count());
  }
}
