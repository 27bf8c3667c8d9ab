/*
 * Both tests give a fresh object a linear DOTween local move, then step the host clock and check
 * positions along the way. The first test lets a random duration component set the move's length
 * from a range of 2 to 2. The second adds a fixed-update driver and checks the tween's progress
 * step by step.
 */
using DG.Tweening;
using UnityEngine;
using Xunit;

/// <summary>Props that scenes move with tweens.</summary>
public class TweenTests : LevelTest {
  [Fact]
  public void tweenedPlatformTakesItsRandomDurationToReachItsEndValue() {
    var randomizer = new GameObject("randomizer");
    var platform = new GameObject("platform");
    Host.build(() => {
      var random = add(randomizer, "Assets.MiniScripts.Util.RandomDoTweenDuration");
      var anim = platform.AddComponent<DOTweenAnimation>();
      anim.animationType = DOTweenAnimationType.LocalMove;
      anim.endValueV3 = new Vector3(4, 0, 0);
      anim.easeType = Ease.Linear;
      TestUtil.set(random, "animations", new[] { anim });
      // A range from 2 to 2 allows only one duration, so the timings below are fixed.
      TestUtil.set(random, "from", 2f);
      TestUtil.set(random, "to", 2f);
    });
    Host.stepSeconds(1);
    // Halfway through the 2 s linear move, x is half of 4.
    near(new Vector3(2, 0, 0), platform.transform.localPosition, 0.05f);
    Host.stepSeconds(1.1f);
    near(new Vector3(4, 0, 0), platform.transform.localPosition);
    Host.stepSeconds(1);
    // Once the tween ends, the platform stays at its end value.
    near(new Vector3(4, 0, 0), platform.transform.localPosition);
  }

  [Fact]
  public void tweensUnderDOTweenFixedUpdateMoveOnlyInFixedSteps() {
    var door = new GameObject("door");
    Host.build(() => {
      var anim = door.AddComponent<DOTweenAnimation>();
      anim.animationType = DOTweenAnimationType.LocalMove;
      anim.endValueV3 = new Vector3(1, 0, 0);
      anim.easeType = Ease.Linear;
      door.AddComponent<Assets.Code.Utils.DOTweenFixedUpdate>();
    });
    Host.step();
    // The first step leaves the door where it started.
    near(Vector3.zero, door.transform.localPosition);
    Host.step();
    // The next step moves it 0.02 of the one-unit path, one 0.02 s step of DOTween's default
    // one-second duration.
    near(new Vector3(0.02f, 0, 0), door.transform.localPosition);
  }
}
