using System;
using System.Linq;
using Assets.Code;
using Assets.Code.Pony;
using Assets.Code.Screens;
using Assets.Code.Screens.Lottery;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestUtil;

// The mystery box, the more-games screen and the pony customisation screen, used as a child would.
public class ExtrasTests {
  static T[] shown<T>() where T : Component => Host.allObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<T>()).Where(c => c).ToArray();
  static bool shows(string text) => Host.allObjects().Any(g => g.activeInHierarchy && g.GetComponent<Text>()?.text == text);
  static void tap(GameObject go) { Assert.True(Host.click(go)); Host.step(120); }
  static int cars() => Host.allObjects().Count(g => g.activeInHierarchy && g.name == "buttonPrefab(Clone)");
  static void racedOnce() => PlayerPrefs.SetInt("races-since-installation", 1);

  // A child who has raced before opens the first world's car select (tapping `extra` after start).
  static Run carSelect(Action saved, params string[] extra) {
    var run = Run.start(() => { racedOnce(); saved(); });
    foreach (var name in new[] { "agree", "confirm", "start" }.Concat(extra)) Assert.True(run.click(name), $"{name} on {run.openScreen}");
    tap(active("worldSelect").GetComponentInChildren<WorldButton>().transform.Find("click").gameObject);
    Assert.StartsWith("carSelect", run.openScreen);
    return run;
  }

  // A returning child collects the daily 50 coins, then taps the box on car select; the second car is the only locked one.
  [Theory]
  [InlineData(1000, 0, true)]
  [InlineData(0, 1, true)]
  [InlineData(0, 0, false)]
  public void theMysteryBoxOpensForEnoughCoinsOrAFreeBoxAndGivesTheLockedCar(int coins, int freeBoxes, bool opens) {
    var run = carSelect(() => {
      PlayerPrefs.SetInt("tlp-game-first-session", 1);
      PlayerPrefs.SetInt("game-coins", coins);
      PlayerPrefs.SetInt("game-free-boxes", freeBoxes);
    }, "collect");
    Assert.Equal(1, cars());
    Assert.Equal(opens, active("lotteryButton(Clone)").transform.Find("colorBox").gameObject.activeSelf);
    // The box flies from the button to its place, even when the child closes the offer at once and taps again.
    Assert.True(Host.click(active("lotteryButton(Clone)")));
    Host.step(20);
    Assert.True(Host.click(active("closeButton")));
    Host.step(20);
    Assert.True(run.click("lotteryButton(Clone)"));
    Assert.Equal("buyBoxScreen(Clone)", run.openScreen);
    Host.stepSeconds(1);
    Assert.Equal(Vector3.zero, active("boxGameObject").transform.localPosition);
    Assert.Equal(freeBoxes > 0 ? "Free!" : "500", active("boxPriceText").GetComponent<Text>().text);
    Assert.True(run.click("buyBoxButton"));
    if (!opens) {
      Assert.True(shows("Not enough coins.\nDo you want to buy more?"));
      Assert.Equal("buyBoxScreen(Clone)", run.openScreen);
      return;
    }
    Assert.Equal("lotteryScreenPrefab(Clone)", run.openScreen);
    var box = Assert.Single(shown<LotteryBoxBinding>());
    Assert.True(box.box.activeSelf && !box.carButton.gameObject.activeSelf);
    tap(box.gameObject);
    Host.stepSeconds(3);
    Assert.False(box.box.activeSelf);
    Assert.True(box.carButton.gameObject.activeSelf);
    Assert.Equal((coins + 50 - (freeBoxes > 0 ? 0 : 500)).ToString(), active("currencyText").GetComponent<Text>().text);
    Assert.Equal(0, PlayerPrefs.GetInt("game-free-boxes"));
    Assert.True(run.click("greatButton"));
    Assert.True(run.click("closeButton"));
    Assert.StartsWith("carSelect", run.openScreen);
    Assert.Equal(2, cars());
  }

  // Finishing the first world's last level offers more games; the list holds none here, and home closes it.
  [Fact]
  public void moreGamesOpensAfterTheLastLevelListsNoGamesAndGoesHome() {
    var run = carSelect(() => PlayerPrefs.SetInt("world|w|levels-completed", 2));
    tap(active("buttonPrefab(Clone)"));
    Assert.True(run.click("playButton"));
    tap(shown<LevelButton>()[2].gameObject);
    Host.trigger(PlayScreen.carInstance.__unsafeGetValue.body.gameObject, GameObject.Find("Level/Finish"));
    Host.stepSeconds(8);
    Assert.True(run.click("next"));
    Assert.Equal("finishedAllLevelsScreen(Clone)", run.openScreen);
    Assert.True(run.click("moreAppsButton"));
    Assert.Equal("moreGamesScreen(Clone)", run.openScreen);
    Assert.Equal(0, active("grid").transform.childCount);
    Assert.False(active("selectedGamePopup"));
    Assert.True(run.click("home"));
    Assert.Equal("start", run.openScreen);
  }

  // The pony screen shows two eyes in two colours: three free, the fourth locked.
  [Fact]
  public void ponyEquipsAnUnlockedItemAndKeepsALockedOneLocked() {
    FKRsGeneratedBuildInfo.flavor = GameFlavor.Pony;
    try {
      var run = Run.start(racedOnce);
      Assert.True(run.click("agree") && run.click("confirm") && run.click("start"));
      Assert.Equal("ponyScreenPrefab(Clone)", run.openScreen);
      var items = shown<PonyItemButton>().Take(4).ToArray();
      Assert.Equal(new[] { "akis_1", "akis_1", "akis_2", "akis_2" }, items.Select(b => b.item.item.name));
      bool equipped(int i) => items[i].equippedImage.activeSelf;
      bool locked(int i) => items[i].getPremiumImage.activeSelf;
      Assert.Equal(new[] { false, true, false, false }, new[] { 0, 1, 2, 3 }.Select(equipped));
      Assert.Equal(new[] { false, false, false, true }, new[] { 0, 1, 2, 3 }.Select(locked));
      tap(items[0].gameObject);
      Assert.Equal(new[] { true, false, false, false }, new[] { 0, 1, 2, 3 }.Select(equipped));
      tap(items[3].gameObject);
      Assert.Equal(new[] { true, false, false, false }, new[] { 0, 1, 2, 3 }.Select(equipped));
      Assert.True(locked(3));
      Assert.Equal("parentalGate", run.openScreen);
      Assert.StartsWith("akis_1:0|", PlayerPrefs.GetString("pony-skin"));
    }
    finally { FKRsGeneratedBuildInfo.flavor = GameFlavor.FKR; }
  }
}
