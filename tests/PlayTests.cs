/*
 * Starts a level by clicking agree, confirm and start, then checks the loaded scene, where the car
 * is placed, driving, finishing, the development-build keys and pausing. The play helper takes the
 * car from PlayScreen.carInstance only after asserting it is set, so each test works with the car
 * the play screen created.
 */
using System.Linq;
using Assets.Code;
using Assets.Code.Screens;
using Assets.Code.Screens.Forwarded;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TestUtil;

/// <summary>A level, started from the start screen as a child starts it.</summary>
public class PlayTests {
  static (Run run, BaseCar car) play() {
    var run = Run.start();
    foreach (var name in new[] { "agree", "confirm", "start" }) Assert.True(run.click(name), $"{name} on {run.openScreen}");
    Assert.Equal("play", run.openScreen);
    Assert.True(PlayScreen.carInstance.isSome);
    return (run, PlayScreen.carInstance.__unsafeGetValue);
  }

  [Fact]
  public void pressingPlayOpensTheFirstLevelWithThePlayersCarAtItsStart() {
    var (_, car) = play();
    // The active scene must be level 1 of the first world, and the car must live in the same scene
    // as the level.
    Assert.Equal(Content.levelScene(Content.worlds[0], 1), SceneManager.GetActiveScene().name);
    Assert.Equal(car.gameObject.scene, Level.instance.gameObject.scene);
    Assert.InRange(car.body.position.x, -1, 1);
  }

  [Fact]
  public void holdingTheGoZoneDrivesTheCarForward() {
    var (_, car) = play();
    var x = car.body.position.x;
    // Without input, the car's x must stay the same to three decimals for 0.1 seconds, so the
    // later movement comes from the press alone.
    Host.stepSeconds(0.1f);
    Assert.Equal(x, car.body.position.x, 3);
    // Several objects may be named goZone, so the last active one in Host.allObjects is the one
    // pressed.
    Assert.True(Host.press(Host.allObjects().Last(go => go.activeInHierarchy && go.name == "goZone")));
    Host.stepSeconds(0.3f);
    Assert.True(car.body.position.x > x + 1, $"{car.body.position}");
  }

  [Fact]
  public void theCarReachingTheFinishOpensTheLevelFinishedScreen() {
    var (run, car) = play();
    // The finish is reached by firing the trigger between the car body and Level/Finish, without
    // driving there.
    Host.trigger(car.body.gameObject, GameObject.Find("Level/Finish"));
    Host.stepSeconds(2);
    Assert.True(Scenes.openScreens()[0].GetComponent<LevelFinishedScreenBase>(), run.openScreen);
    Assert.False(PlayScreen.instance.isSome);
    // Unity's object check is false once the car is destroyed, so this asserts that finishing
    // removes it.
    Assert.False(car);
  }

  [Fact]
  public void inADevelopmentBuildKOnThePlayScreenTakesAScreenshotAndFFinishesTheLevelAtOnce() {
    // isDebugBuild is set before the level starts, and the finally block restores it and deletes
    // the Screenshots folder, so exactly one PNG must be there after K and none is left behind for
    // the next test.
    Debug.isDebugBuild = true;
    var shots = new System.IO.DirectoryInfo($"{Application.dataPath}/../Screenshots");
    try {
      var (run, _) = play();
      Host.setKey(KeyCode.K, true);
      Host.step(3);
      Assert.Single(shots.GetFiles("*.png"));
      Host.setKey(KeyCode.K, false);
      Host.setKey(KeyCode.F, true);
      Host.stepSeconds(1);
      Assert.True(Scenes.openScreens()[0].GetComponent<LevelFinishedScreenBase>(), run.openScreen);
    }
    finally { Debug.isDebugBuild = false; if (shots.Exists) shots.Delete(true); }
  }

  // Pause, resume and pause again before the panel has shrunk away: the game stays paused with its panel shown.
  [Fact]
  public void pausingAgainWhileThePausePanelShrinksAwayKeepsTheGamePaused() {
    // Pause, resume and pause again within 0.1 seconds; after half a second timeScale must be 0
    // and the resume button must still be active.
    play();
    Assert.True(Host.click(active("pauseButton")));
    Host.stepSeconds(0.5f);
    Assert.True(Host.click(active("resume")));
    Host.stepSeconds(0.1f);
    Assert.True(Host.click(active("pauseButton")));
    Host.stepSeconds(0.5f);
    Assert.Equal(0, Time.timeScale);
    Assert.True(active("resume"));
  }
}
