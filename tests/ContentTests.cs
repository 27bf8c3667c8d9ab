using System;
using System.Linq;
using System.Text.RegularExpressions;
using Assets.Code.Screens;
using Player;
using UnityEngine;
using Xunit;
using static TestUtil;

// What the Player's content gives each job from the start, used as a child would.
public class ContentTests {
  static void tap(string name) { Assert.True(Host.click(active(name))); Host.step(60); }
  static bool on(string toggle) => active(toggle).transform.Find("whenEnabled").gameObject.activeSelf;

  // The start past the gates, with what it logged.
  static string startLog(Action<Run> then = null) => TestUtil.logOf(() => {
    var run = Run.start();
    Assert.True(run.click("agree") && run.click("confirm"));
    then?.Invoke(run);
  });

  // The start past the gates logs no error and schedules the reminders of the daily reward and of next week's free world.
  [Fact]
  public void aStartPastTheGatesSchedulesTheRemindersAndLogsNoError() {
    var log = startLog();
    Assert.DoesNotContain("Error:", log);
    Assert.Contains("local_notification_scheduled {id=2,", log);
    Assert.Contains("local_notification_scheduled {id=3,", log);
  }

  // Settings: notifications off cancels the daily reminder and on schedules it again; the accelerometer toggles
  // pick tilting or the buttons.
  [Fact]
  public void settingsTurnTheRemindersOffAndOnAndPickTiltOrButtons() {
    var log = startLog(run => {
      Assert.True(run.click("settings"));
      tap("notifications");
      Assert.False(on("notifications"));
      tap("notifications");
      Assert.True(on("notifications"));
      Assert.True(on("accelerometerOff") && !on("accelerometerOn"));
      tap("accelerometerOn");
      Assert.True(on("accelerometerOn") && !on("accelerometerOff"));
    });
    Assert.Equal(2, Regex.Matches(log, @"local_notification_scheduled \{id=2,").Count);
  }

  static void advanced(Action test) {
    FKRsGeneratedBuildInfo.flavor = GameFlavor.Advanced;
    try { test(); } finally { FKRsGeneratedBuildInfo.flavor = GameFlavor.FKR; }
  }

  // The advanced game: world, car, the fuel refill panel, then level 1's info panel, which names the level's goals.
  static Run levelInfo() {
    var run = Run.start(() => PlayerPrefs.SetInt("races-since-installation", 1));
    Assert.True(run.click("agree") && run.click("confirm") && run.click("start"));
    Assert.True(Host.click(active("worldSelect").GetComponentInChildren<WorldButton>().transform.Find("click").gameObject));
    Host.step(120);
    Assert.Equal("carSelectScreenPrefab(Clone)", run.openScreen);
    Assert.True(run.click("buttonPrefab(Clone)"));
    Assert.Equal("levelSelectScreenPrefab(Clone)", run.openScreen);
    tap("refillButton");
    Assert.True(active("gasRefillPanel"));
    tap("closeButton");
    Assert.True(Host.click(active("label").transform.parent.gameObject));
    Host.step(60);
    Assert.True(active("levelInfoPanel"));
    Assert.Equal(new[] { "Finish in 20 seconds", "Do 1 backflips" }, new[] { "achievement2", "achievement3" }.Select(a => active(a).GetComponentInChildren<UnityEngine.UI.Text>().text));
    return run;
  }

  // The car reaches the finish, the finish screen shows its stars and then its buttons, and next opens level select with level 2's info panel.
  static void winThenNext(Run run) {
    Host.trigger(PlayScreen.carInstance.__unsafeGetValue.body.gameObject, GameObject.Find("Level/Finish"));
    Host.stepSeconds(6);
    Assert.True(run.click("next"), run.openScreen);
    Assert.Equal("Level 2", active("levelName").GetComponent<UnityEngine.UI.Text>().text);
  }

  // Level 1's button on level select: finished, the time goal, the back flip goal, the perfect run.
  static bool[] level1Stars() {
    var level1 = active("levelSelectScreenPrefab(Clone)").GetComponentInChildren<Assets.Code.LevelButton>();
    return new[] { "star1", "star2", "star3", "specialStar" }.Select(s => level1.transform.Find(s).gameObject.activeSelf).ToArray();
  }

  // Level 1 won at once with no head hit and no back flip: its button shows the finish, the time goal and the
  // perfect run.
  [Fact]
  public void anAdvancedWorldLeadsThroughItsCarAndLevelToPlayAndAWonLevelsButtonShowsItsStar() => advanced(() => {
    var run = levelInfo();
    Assert.True(run.click("playButton"));
    Assert.Equal("play", run.openScreen);
    winThenNext(run);
    Assert.Equal(new[] { true, true, false, true }, level1Stars());
    Assert.Empty(Host.exceptions);
  });

  // A restart from the pause panel goes back to level select and plays the level again; its next is level 2. Won
  // at 20.5 s, the level holds the goal "Finish in 20 seconds", counted in whole seconds as the play screen shows it.
  [Fact]
  public void aRestartedAdvancedLevelGoesOnToTheNextLevel() => advanced(() => {
    var run = levelInfo();
    Assert.True(run.click("playButton"));
    tap("pauseButton");
    var log = TestUtil.logOf(() => {
      tap("restart");
      Assert.Equal("play", run.openScreen);
      // The stand-in physics has no ground: the car is held where it stands as it drives a little past the 20 s goal.
      foreach (var body in PlayScreen.carInstance.__unsafeGetValue.body.transform.root.GetComponentsInChildren<Rigidbody2D>()) {
        body.isKinematic = true;
        body.velocity = Vector2.zero;
      }
      Assert.True(Host.press(active("rightButton")));
      Host.stepSeconds(20.5f);
      winThenNext(run);
    });
    Assert.DoesNotContain("Unable to find", log);
    Assert.True(level1Stars()[1]);
  });

  // The advanced game's first race drives the trick car with its play UI: the perfect run shows, and a back flip
  // in the air pops up its trick.
  [Fact]
  public void theAdvancedFirstRaceShowsThePerfectRunAndPopsUpABackFlip() => advanced(() => {
    var run = Run.start();
    Assert.True(run.click("agree") && run.click("confirm") && run.click("start"));
    Assert.Equal("play", run.openScreen);
    Assert.True(active("perfectRun"));
    var flip = active("backFlipAnim").transform.Find("textGraphic").gameObject;
    Assert.False(flip.activeSelf);
    PlayScreen.carInstance.__unsafeGetValue.body.angularVelocity = 900;
    Host.step(30);
    Assert.True(flip.activeSelf);
  });
}
