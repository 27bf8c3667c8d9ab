/*
 * Each test places a follower and a target, moves the target after the scene is built, then steps
 * and compares positions with near. Only the axes switched on are copied, and the others keep the
 * follower's own values. The camera follower also adds its offset on its chosen axes.
 */
using Assets.Code.Utils;
using UnityEngine;
using Xunit;

/// <summary>Objects that follow another object or the camera.</summary>
public class FollowTests : LevelTest {
  [Fact]
  public void followTargetCopiesOnlyTheChosenAxesOfItsTarget() {
    var car = new GameObject("car");
    var shadow = new GameObject("shadow");
    Host.build(() => {
      shadow.transform.position = new Vector3(0, -2, 5);
      var f = shadow.AddComponent<FollowTarget>();
      f.target = car.transform; f.x = true;
    });
    car.transform.position = new Vector3(7, 3, 1);
    car.transform.rotation = Quaternion.Euler(0, 0, 30);
    Host.step();
    // After the first step the shadow has not moved yet; the target's position only shows on the
    // second step.
    near(new Vector3(0, -2, 5), shadow.transform.position);
    Host.step();
    near(new Vector3(7, -2, 5), shadow.transform.position);
    // Rotation is not switched on, so the target's 30° turn is not copied.
    Assert.Equal(Quaternion.identity, shadow.transform.rotation);
  }

  [Fact]
  public void followTargetBodyMovesItsBodyToTheTargetsXAndTurn() {
    var hook = new GameObject("hook");
    var crate = new GameObject("crate");
    Host.build(() => {
      body(crate).position = new Vector2(0, 4);
      var f = crate.AddComponent<FollowTargetBody>();
      f.target = hook.transform; f.x = true; f.rotation = true;
    });
    hook.transform.position = new Vector3(3, 1, 0);
    hook.transform.rotation = Quaternion.Euler(0, 0, 20);
    Host.step(2);
    // x comes from the hook at 3 while y stays at the body's 4. Two steps give the body time to
    // move there.
    near(new Vector3(3, 4, 0), crate.transform.position);
    Assert.Equal(20f, crate.transform.eulerAngles.z, 2);
  }

  [Fact]
  public void followCameraKeepsItsOffsetFromTheMainCameraOnTheChosenAxes() {
    var cam = new GameObject("camera") { tag = "MainCamera" };
    var sky = new GameObject("sky");
    Host.build(() => {
      cam.AddComponent<Camera>();
      sky.transform.position = new Vector3(0, 5, 10);
      var f = sky.AddComponent<FollowCamera>();
      f.x = f.z = true; f.offset = new Vector3(1, 1, 2);
    });
    cam.transform.position = new Vector3(20, 3, -10);
    Host.step();
    // x is 20 + 1 and z is -10 + 2 from the camera plus the offset; y stays at the sky's own 5
    // because y is off.
    near(new Vector3(21, 5, -8), sky.transform.position);
  }
}
