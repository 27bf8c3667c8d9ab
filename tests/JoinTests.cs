using System;
using System.IO;
using System.Linq;
using Assets.Code.Screens;
using Player;
using UnityEngine;
using Xunit;

// Parts of the game's own jobs that are joined to the rest: world select's lock marks, the daily reward's report.
public class JoinTests {
  static GameObject active(string name) => Host.allObjects().LastOrDefault(g => g.activeInHierarchy && g.name == name);
  static void tap(GameObject go) { Assert.True(Host.click(go)); Host.step(120); }

  // A child who has raced before presses play on the start screen (with what earlier sessions saved).
  static Run started(Action saved) {
    var run = Run.start(() => { PlayerPrefs.SetInt("races-since-installation", 1); saved(); });
    foreach (var name in new[] { "agree", "confirm", "start" }) Assert.True(run.click(name), $"{name} on {run.openScreen}");
    return run;
  }

  [Fact]
  public void aWorldBoughtWithCoinsLosesItsLockMark() {
    var run = started(() => PlayerPrefs.SetInt("game-coins", 5000));
    var locked = active("worldSelect").GetComponentsInChildren<WorldButton>()[1].transform.Find("locked").gameObject;
    Assert.True(locked.activeSelf);
    tap(locked.transform.parent.Find("click").gameObject);
    // Bought, the game goes back to world select and on to the world's car select.
    Assert.True(run.click("buyWithCoins") && run.click("button2"));
    Assert.StartsWith("carSelect", run.openScreen);
    Assert.False(locked.activeSelf);
  }

  [Fact]
  public void collectingTheDailyRewardIsReportedWithItsDay() {
    var log = new StringWriter();
    var console = Console.Out;
    Console.SetOut(log);
    try {
      var run = started(() => PlayerPrefs.SetInt("tlp-game-first-session", 1));
      Assert.StartsWith("dailyRewards", run.openScreen);
      Assert.True(run.click("collect"));
    }
    finally { Console.SetOut(console); }
    Assert.Contains("claim_daily_reward {day_number=1}", log.ToString());
  }
}
