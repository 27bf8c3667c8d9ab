/*
 * Builds small scenes by hand inside Host.build, steps once so the components start, then drives
 * each helper by sending it a message, calling its method or firing trigger and collision events,
 * and checks transforms, renderers, shaders and counters. Game components that are internal to the
 * game's assembly are added through LevelTest.add by their full type name, and their serialized
 * fields are filled with TestUtil.set. Through LevelTest, each test starts from an empty world and
 * fails if any exception was recorded while it ran.
 */
using System.Linq;
using Assets.Code.Utils;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Reactive;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>Small helpers: rotate, reparent, shader and camera settings, touch signals, random spin.</summary>
public class MiscComponentTests : LevelTest {
  [Fact]
  public void changeRotationTurnsTheObjectToItsAnglesInTheWorld() {
    // The post is turned by 40 degrees, yet z = 90 leaves the sign's right axis pointing up, so
    // the angle is applied in world space and not added to the parent's; the direct call with z =
    // 180 then points the sign left.
    var sign = new GameObject("sign");
    var post = new GameObject("post");
    ChangeRotation turn = null;
    Host.build(() => {
      post.transform.rotation = Quaternion.Euler(0, 0, 40);
      sign.transform.parent = post.transform;
      turn = sign.AddComponent<ChangeRotation>();
      turn.z = 90;
    });
    Host.step();
    Host.send(sign, "ChangeRotationOfThisObject");
    near(Vector3.up, sign.transform.right);
    sign.transform.rotation = Quaternion.identity;
    turn.z = 180;
    turn.ChangeRotationR();
    near(Vector3.left, sign.transform.right);
  }

  [Fact]
  public void setTransformParentLiftsTheObjectUpAndThenToTheRoot() {
    GameObject house = new GameObject("house"), room = new GameObject("room"), toy = new GameObject("toy");
    Host.build(() => {
      room.transform.parent = house.transform;
      toy.transform.parent = room.transform;
      house.transform.position = new Vector3(5, 1, 0);
      toy.AddComponent<SetTransformParent>();
    });
    Host.step();
    // The world position is read before any reparenting, so the later check shows that it is kept
    // through both parent changes; the final MoveUpParent on a root object must leave it at the
    // root without an exception, which Dispose checks.
    var at = toy.transform.position;
    Host.send(toy, "MoveUpParent");
    Assert.Same(house.transform, toy.transform.parent);
    Host.send(toy, "SetNullParent");
    Assert.Null(toy.transform.parent);
    near(at, toy.transform.position);
    Host.send(toy, "MoveUpParent");
    Assert.Null(toy.transform.parent);
  }

  [Fact]
  public void changeMaterialShaderSwapsTheRenderersShaderOnCall() {
    var glow = Shader.Find("Sprites/Glow");
    var lamp = new GameObject("lamp");
    SpriteRenderer sr = null;
    Host.build(() => {
      sr = lamp.AddComponent<SpriteRenderer>();
      sr.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
      TestUtil.set(add(lamp, "Assets.MiniScripts.Util.ChangeMaterialShader"), "shader", glow);
    });
    Host.step();
    // The renderer still has the Default shader after start-up, so the swap happens only on the
    // ChangeShader message.
    Assert.NotSame(glow, sr.material.shader);
    Host.send(lamp, "ChangeShader");
    Assert.Same(glow, sr.material.shader);
  }

  [Fact]
  public void setCameraTransparencySortModeSetsTheCameraOnStart() {
    // No message is sent, so the sort mode must already be set by the single step that starts the
    // component.
    var cam = new GameObject("camera");
    Camera camera = null;
    Host.build(() => {
      camera = cam.AddComponent<Camera>();
      var s = cam.AddComponent<SetCameraTransparencySortMode>();
      TestUtil.set(s, "camera", camera);
      TestUtil.set(s, "sortMode", TransparencySortMode.Orthographic);
    });
    Host.step();
    Assert.Equal(TransparencySortMode.Orthographic, camera.transparencySortMode);
  }

  [Fact]
  public void triggerStayPublishesEachColliderStayingInside() {
    GameObject pool = new GameObject("pool"), duck = new GameObject("duck");
    Component stay = null;
    Host.build(() => {
      pool.AddComponent<BoxCollider2D>().isTrigger = true;
      duck.AddComponent<BoxCollider2D>();
      stay = add(pool, "Assets.Code.Utils.TriggerStay2D");
    });
    Host.step();
    var seen = 0;
    // The component's public triggerStay field is read by reflection as a Subject<Collider2D>, and
    // the subscription counts only events about the duck.
    var subject = (Subject<Collider2D>)stay.GetType().GetField("triggerStay").GetValue(stay);
    subject.subscribe(c => { if (c.gameObject == duck) seen++; });
    // A plain trigger enter publishes nothing; each of the two stay events publishes once, giving
    // 2.
    Host.trigger(pool, duck);
    Assert.Equal(0, seen);
    Host.triggerStay(pool, duck);
    Host.triggerStay(pool, duck);
    Assert.Equal(2, seen);
  }

  [Fact]
  public void collisionExitOfALayerRunsTheEventOnce() {
    // The mask 1 << 8 = 256 takes only layer 8, so the ball matches and the rock on layer 0 does
    // not.
    GameObject wall = new GameObject("wall"), ball = new GameObject("ball") { layer = 8 }, rock = new GameObject("rock");
    var rang = 0;
    Host.build(() => {
      foreach (var g in new[] { wall, ball, rock }) g.AddComponent<BoxCollider2D>();
      var on = wall.AddComponent<UnityEventOnCollisionExit>();
      TestUtil.set(on, "layerMask", new LayerMask { value = 1 << 8 });
      var e = new UnityEvent();
      e.AddListener(() => rang++);
      TestUtil.set(on, "unityEvent", e);
    });
    Host.step();
    Host.collide(wall, rock);
    Host.collisionExit(wall, rock);
    Host.collide(wall, ball);
    // Neither the rock's exit nor the ball's collision rings the event; the ball's first exit
    // rings it once, and a second collide-and-exit of the ball leaves the count at 1.
    Assert.Equal(0, rang);
    Host.collisionExit(wall, ball);
    Assert.Equal(1, rang);
    Host.collide(wall, ball);
    Host.collisionExit(wall, ball);
    Assert.Equal(1, rang);
  }

  [Fact]
  public void randomTorqueSpinsTheBodyWithinItsRange() {
    var wheel = new GameObject("wheel");
    CodeEvent spin = null;
    Rigidbody2D rb = null;
    Host.build(() => {
      wheel.AddComponent<CircleCollider2D>();
      rb = body(wheel);
      // body() sets gravityScale to 0, so only the torque changes the wheel, and the range -6 to
      // -2 lies wholly below zero, so any pick spins it clockwise with negative angular velocity.
      spin = (CodeEvent)add(wheel, "Assets.MiniScripts.CodeEvents.RandomTorque");
      TestUtil.set(spin, "body", rb);
      TestUtil.set(spin, "from", -6f);
      TestUtil.set(spin, "to", -2f);
      TestUtil.set(spin, "mode", ForceMode2D.Impulse);
    });
    Host.step();
    Assert.Equal(0f, rb.angularVelocity);
    // The angular velocity stays 0 until the event is invoked, so the torque is applied only on
    // invoke and not at start.
    new[] { spin }.invoke();
    Assert.True(rb.angularVelocity < 0, $"spin {rb.angularVelocity}");
    var z = wheel.transform.eulerAngles.z;
    Host.stepSeconds(0.5f);
    Assert.NotEqual(z, wheel.transform.eulerAngles.z);
  }

  [Fact]
  public void spineCustomRandomSkinDressesTheSkeletonInOneOfItsSkins() {
    // The skeleton JSON declares four skins, but only pink and blue are listed in the component,
    // so forty invocations must produce exactly these two and never default or gold.
    var pony = new GameObject("pony");
    SkeletonAnimation anim = null;
    CodeEvent dress = null;
    Host.build(() => {
      anim = pony.AddComponent<SkeletonAnimation>();
      var a = ScriptableObject.CreateInstance<SkeletonDataAsset>();
      a.skeletonJSON = new TextAsset(@"{""slots"": [{""name"": ""mane""}], ""skins"": {""default"": {}, ""pink"": {}, ""blue"": {}, ""gold"": {}}}");
      anim.skeletonDataAsset = a;
      dress = (CodeEvent)add(pony, "Assets.MiniScripts.CodeEvents.SpineCustomRandomSkin");
      // SkinName is a nested type with a name field, so the array of two entries is built through
      // reflection with Array.CreateInstance and Activator.
      var t = dress.GetType().GetNestedType("SkinName");
      var names = System.Array.CreateInstance(t, 2);
      for (var i = 0; i < 2; i++) {
        var n = System.Activator.CreateInstance(t);
        t.GetField("name").SetValue(n, i == 0 ? "pink" : "blue");
        names.SetValue(n, i);
      }
      TestUtil.set(dress, "skeletonAnimation", anim);
      TestUtil.set(dress, "skinNames", names);
    });
    Host.step();
    var seen = new System.Collections.Generic.HashSet<string>();
    for (var i = 0; i < 40; i++) {
      new[] { dress }.invoke();
      Host.step();
      seen.Add(anim.skeleton.skin?.name);
    }
    // A null skin would end up in the set as well, so this exact comparison also rules out an
    // invocation that leaves no skin.
    Assert.Equal(new[] { "blue", "pink" }, seen.OrderBy(x => x));
  }

  [Fact]
  public void raiseZLineMovesTheLevelsBottomLineAndPutsItBack() {
    // The ramp holds no reference to the level; raiseZLine(3) still moves the level's bottomLineY
    // from -5 to 3, and ResetZLine puts back -5.
    Assets.Code.Level level = null;
    var ramp = new GameObject("ramp");
    RaiseZLineOfTerrain raise = null;
    Host.build(() => {
      level = new GameObject("Level").AddComponent<Assets.Code.Level>();
      level.bottomLineY = -5;
      raise = ramp.AddComponent<RaiseZLineOfTerrain>();
    });
    Host.step();
    raise.raiseZLine(3);
    Assert.Equal(3f, level.bottomLineY);
    Host.send(ramp, "ResetZLine");
    Assert.Equal(-5f, level.bottomLineY);
  }
}
