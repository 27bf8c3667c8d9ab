/*
 * Plays the race flow as a child would: world select, car select, colour customisation, level
 * select and a finished level. The helpers build on each other. carSelect seeds saved preferences
 * and opens the first world's car select. levelSelect then picks the first car, play taps a level
 * button and checks the loaded scene, and finish drives the car through the star and finish
 * triggers. Tests seed PlayerPrefs keys for coins, completed levels, best times, wins and owned
 * cars. They then assert on visible text and on what was saved.
 */
using System;
using System.Linq;
using Assets.Code;
using Assets.Code.Screens;
using Player;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestUtil;

// The jobs around a race: car select, car customisation, level select and the level finished screen, used as a child would.
public class RaceTests {
  /// <summary>
  /// Matches names exactly, so prefab instances are found by their "(Clone)" suffix, and only
  /// objects active in the hierarchy are counted.
  /// </summary>
  static GameObject[] all(string name) => Host.allObjects().Where(g => g.activeInHierarchy && g.name == name).ToArray();
  static string text(string name) => active(name).GetComponent<Text>().text;
  // The carousel's arrows and page dots, shown while it has two pages or more.
  static bool arrowsAndDots() => active("leftArrow").GetComponent<Canvas>().enabled && active("rightArrow").GetComponent<Canvas>().enabled && active("pagination");
  static void tap(GameObject go) { Assert.True(Host.click(go)); Host.step(120); }

  // A child who has raced before opens the first world's car select (with what earlier sessions saved).
  static Run carSelect(Action saved = null) {
    // saved may be null, which lets callers start with nothing but the races count.
    var run = Run.start(() => { PlayerPrefs.SetInt("races-since-installation", 1); saved?.Invoke(); });
    foreach (var name in new[] { "agree", "confirm", "start" }) Assert.True(run.click(name), $"{name} on {run.openScreen}");
    // GetComponentInChildren returns the first world button, which is the world that
    // Content.worlds[0] names later.
    tap(active("worldSelect").GetComponentInChildren<WorldButton>().transform.Find("click").gameObject);
    Assert.StartsWith("carSelect", run.openScreen);
    return run;
  }

  static Run levelSelect(Action saved = null) {
    var run = carSelect(saved);
    pickCar(run, 0);
    return run;
  }

  // Taps a car, then play on its customisation screen.
  static void pickCar(Run run, int index) {
    // index counts active car buttons in hierarchy order; index 1 exists only once a second car
    // has been unlocked.
    tap(all("buttonPrefab(Clone)")[index]);
    Assert.True(run.click("playButton"));
    Assert.StartsWith("levelSelect", run.openScreen);
  }

  /// <summary>
  /// Buttons come in hierarchy order: the world's levels first, then its end button.
  /// </summary>
  static LevelButton[] levelButtons() => Host.allObjects().Where(g => g.activeInHierarchy)
    .Select(g => g.GetComponent<LevelButton>()).Where(b => b).ToArray();

  static void play(Run run, int level) {
    // level is 1-based, so level 1 taps buttons[0].
    tap(levelButtons()[level - 1].gameObject);
    Assert.Equal("play", run.openScreen);
    Assert.Equal(Content.levelScene(Content.worlds[0], level), SceneManager.GetActiveScene().name);
  }

  // Drives through the level's star to the finish, then waits for the finish screen to settle.
  static void finish(Run run) {
    // The car's body is the object the level's triggers are fired against.
    var car = PlayScreen.carInstance.__unsafeGetValue;
    // The star is triggered before the finish, so the finish screen can count it.
    Host.trigger(car.body.gameObject, GameObject.Find("Level/star"));
    Host.trigger(car.body.gameObject, GameObject.Find("Level/Finish"));
    Host.stepSeconds(8);
    Assert.StartsWith("finishScreen", run.openScreen);
  }

  [Fact]
  public void carSelectKeepsTheSecondCarLockedUntilTheChildPaysItsCoins() {
    var run = carSelect(() => PlayerPrefs.SetInt("game-coins", 2000));
    // Before the unlock only the first car has a button; 2000 coins cover the 1500 price.
    Assert.Single(all("buttonPrefab(Clone)"));
    Assert.True(arrowsAndDots());
    Assert.Equal("NEW VEHICLE IN:", text("newCarInTextField"));
    Assert.Equal("1500", text("coinUnlockText"));
    tap(active("buyWithCoins"));
    Assert.Equal("Are you sure you want to spend 1500 coins to unlock this car?", text("text"));
    tap(active("button2"));
    // 2000 − 1500 leaves 500 coins.
    Assert.Equal("500", text("currencyText"));
    Assert.Equal("READY!", text("newCarInTextField"));
    tap(active("tapToUnlock"));
    // Five seconds let the unlock play out so that its prefab is gone and the second car's button
    // exists.
    Host.stepSeconds(5);
    Assert.Equal(2, all("buttonPrefab(Clone)").Length);
    Assert.Null(active("carUnlockPrefab(Clone)"));
    Assert.False(arrowsAndDots());
    pickCar(run, 1);
  }

  [Fact]
  public void carSelectShowsNotEnoughCoinsToAChildWithout() {
    // 1000 coins are under the 1500 price, so the not-enough-coins prompt is expected.
    var run = carSelect(() => PlayerPrefs.SetInt("game-coins", 1000));
    tap(active("buyWithCoins"));
    Assert.Equal("Not enough coins.\nDo you want to buy more?", text("text"));
    // Declining with button1 leaves the coins, the car count and the countdown text as they were.
    tap(active("button1"));
    Assert.Equal("1000", text("currencyText"));
    Assert.Single(all("buttonPrefab(Clone)"));
    Assert.Equal("NEW VEHICLE IN:", text("newCarInTextField"));
  }

  [Fact]
  public void customisationSetsOnlyAColourTheChildHasBought() {
    var run = carSelect(() => PlayerPrefs.SetInt("game-coins", 2000));
    tap(active("buttonPrefab(Clone)"));
    Assert.Equal("Car 1", text("carTitle"));
    var colours = all("partLayoutItemPrefab(Clone)").Select(g => g.transform).ToArray();
    // Car 1 has two colours: the first is set, the second is locked at 100 coins.
    Assert.Equal(2, colours.Length);
    bool set(int i) => colours[i].Find("setPartGO").gameObject.activeSelf;
    Assert.True(set(0) && !set(1));
    Assert.True(colours[1].Find("lockedGO").gameObject.activeSelf);
    Assert.Equal("100", colours[1].Find("priceText").GetComponent<Text>().text);
    // Tapping a locked colour's select area changes nothing.
    tap(colours[1].Find("selectClick").gameObject);
    Assert.True(set(0) && !set(1));
    // Unlocking sets the colour and charges its price: 2000 − 100 = 1900.
    tap(colours[1].Find("unlockWithCoins").gameObject);
    Assert.True(!set(0) && set(1));
    Assert.False(colours[1].Find("lockedGO").gameObject.activeSelf);
    Assert.Equal(1900, PlayerPrefs.GetInt("game-coins"));
    Assert.True(run.click("playButton"));
    Assert.StartsWith("levelSelect", run.openScreen);
    // The next session shows the colour as it was left: unlocked and set.
    run = Run.start(TestUtil.nextSession());
    // Only start and collect are pressed, so consent is not asked again and the daily reward
    // screen comes first.
    Assert.True(run.click("start") && run.click("collect"));
    tap(active("worldSelect").GetComponentInChildren<WorldButton>().transform.Find("click").gameObject);
    tap(active("buttonPrefab(Clone)"));
    colours = all("partLayoutItemPrefab(Clone)").Select(g => g.transform).ToArray();
    Assert.Equal(new[] { false, false }, colours.Select(c => c.Find("lockedGO").gameObject.activeSelf));
    // Both colours are now unlocked and exactly one of them is set.
    Assert.Single(colours, c => c.Find("setPartGO").gameObject.activeSelf);
  }

  [Fact]
  public void levelSelectStartsTheLevelsWonSoFarAndTheNextOne() {
    Run run = null;
    // One completed level is saved under the world's "w" key; the log captures everything from
    // start to level select.
    var log = logOf(() => run = levelSelect(() => PlayerPrefs.SetInt("world|w|levels-completed", 1)));
    // The car chosen is reported with its name, for every tracker.
    Assert.Contains("car_selected {car=", log);
    var buttons = levelButtons();
    // The world's three levels, then its end.
    Assert.Equal(new[] { 0, 1, 2, Assets.Code.Models.LevelId.worldEnd.value }, buttons.Select(b => b.levelId.value));
    Assert.Equal(new[] { "1", "2", "3" }, buttons.Take(3).Select(b => b.GetComponentInChildren<Text>(true).text));
    // With one level completed, levels 1 and 2 are open, while level 3 and the world's end show
    // locks.
    Assert.Equal(new[] { false, false, true, true }, buttons.Select(b => b.transform.Find("lockImage").gameObject.activeSelf));
    // Tapping the locked level 3 stays on level select.
    tap(buttons[2].gameObject);
    Assert.StartsWith("levelSelect", run.openScreen);
    play(run, 2);
  }

  [Fact]
  public void theEndOfAWorldWonToTheLastLevelStartsNoLevel() {
    // All three levels are completed, yet the end button still shows its lock and starts nothing.
    var run = levelSelect(() => PlayerPrefs.SetInt("world|w|levels-completed", 3));
    var end = levelButtons().Last();
    Assert.True(end.transform.Find("lockImage").gameObject.activeSelf);
    tap(end.gameObject);
    Assert.StartsWith("levelSelect", run.openScreen);
  }

  [Fact]
  public void theFinishShowsTheStarAndTheCoinsWonAndTheNextLevelOpens() {
    // The second car already belongs to the child, so the prize box holds coins; the level was once won in a second.
    var run = levelSelect(() => { PlayerPrefs.SetInt("car-permanent|w-car2", 1); PlayerPrefs.SetInt("world|w|level-0|best-time-ms", 1000); });
    play(run, 1);
    finish(run);
    // The saved best of one second stays the best; this run's time is a different one.
    Assert.NotEqual("0:01.00", text("timeText"));
    Assert.Equal("0:01.00", text("bestTimeText"));
    // Only the first star lights; active returns an object that is cast to bool by Unity's
    // conversion.
    Assert.Equal(new[] { true, false, false }, new[] { "star1", "star2", "star3" }.Select(s => (bool) active(s)));
    var won = int.Parse(text("coinAmount"));
    Assert.True(won > 0);
    // No coins were seeded, so the saved total equals the amount just won.
    Assert.Equal(won, PlayerPrefs.GetInt("game-coins"));
    Assert.True(run.click("next"));
    Assert.Equal("play", run.openScreen);
    Assert.Equal(Content.levelScene(Content.worlds[0], 2), SceneManager.GetActiveScene().name);
  }

  [Fact]
  public void theThirdWinOfALevelGivesTheLockedCarAsThePrize() {
    // Two earlier wins are saved, so this finish is the third.
    var run = levelSelect(() => PlayerPrefs.SetInt("world|w|level-0|won", 2));
    play(run, 1);
    var car = PlayScreen.carInstance.__unsafeGetValue;
    // Only the finish is triggered here, without the star.
    Host.trigger(car.body.gameObject, GameObject.Find("Level/Finish"));
    Host.stepSeconds(5);
    Assert.True(active("carButton"));
    Assert.True(run.click("play"));
    Assert.StartsWith("levelSelect", run.openScreen);
    // The prize car is saved as owned, with the value 1.
    Assert.Equal(1, PlayerPrefs.GetInt("car-permanent|w-car2"));
  }
}
