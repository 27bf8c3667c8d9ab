/*
 * Drives the menu screens through Run and Host as a user would: each test clicks agree and confirm
 * to reach the start screen, taps buttons by object name, and checks which screen is open, which
 * objects are active and which texts are shown. Some tests hand Run.start a setup action that
 * writes PlayerPrefs or PrefVal values, such as a race count or a daily-reward streak, so the run
 * begins with the player in that state. Taps are followed by a fixed number of host steps so that
 * screen changes and popups settle before the next assertion.
 */
using System;
using System.Linq;
using Assets.Code;
using Assets.modules.legal_gates;
using com.beltelor.LORVARELLib.Data;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestUtil;

// The menu screens reached from the start screen, used as a child (or a parent) would.
public class MenuTests {
  /// <summary>
  /// The &amp;&amp; short-circuits, so confirm is not clicked if agree was refused and the
  /// assertion fails at once; `saved` goes to Run.start unchanged and is null when a test needs no
  /// earlier state.
  /// </summary>
  static Run startScreen(Action saved = null) {
    var run = Run.start(saved);
    Assert.True(run.click("agree") && run.click("confirm"));
    Assert.Equal("start", run.openScreen);
    return run;
  }

  /// <summary>
  /// An object counts only while it is active in the hierarchy and its Text matches exactly;
  /// objects without a Text component give null through the null-conditional, so they never match.
  /// </summary>
  static bool shows(string text) => Host.allObjects().Any(g => g.activeInHierarchy && g.GetComponent<Text>()?.text == text);
  /// <summary>
  /// The test fails if the click is not taken, and the 120 steps afterwards let whatever the button
  /// opens or animates finish before anything is checked.
  /// </summary>
  static void tap(GameObject go) { Assert.True(Host.click(go)); Host.step(120); }

  /// <summary>
  /// The expected music state is taken from the AudioSource on Main at the moment the test starts,
  /// so the two toggles are checked against that state whether music begins playing or stopped.
  /// </summary>
  [Fact]
  public void settingsToggleTheMusicAndGoBackToStart() {
    var run = startScreen();
    Assert.True(run.click("settings"));
    Assert.Equal("settings", run.openScreen);
    var music = UnityEngine.Object.FindObjectOfType<Main>().backgroundAudio;
    var playing = music.isPlaying;
    tap(active("music"));
    Assert.Equal(!playing, music.isPlaying);
    Assert.Equal(!playing, active("music").transform.Find("whenEnabled").gameObject.activeSelf);
    tap(active("music"));
    Assert.Equal(playing, music.isPlaying);
    Assert.True(run.click("close"));
    Assert.Equal("start", run.openScreen);
  }

  /// <summary>
  /// openedUrls must hold exactly the terms link, so opening any other link during the test fails
  /// it; close here goes back to settings, not to start.
  /// </summary>
  [Fact]
  public void aboutOpensFromSettingsWithTheLegalLinksAndClosesBackToSettings() {
    var run = startScreen();
    run.click("settings");
    Assert.True(run.click("about"));
    Assert.Equal("about", run.openScreen);
    tap(active("termsOfService"));
    Assert.Equal(new[] { ConsentGate.TERMS_OF_USE_LINK }, Application.openedUrls);
    Assert.True(run.click("close"));
    Assert.Equal("settings", run.openScreen);
  }

  [Fact]
  public void theParentalGateKeepsTheSubscriptionOfferClosedUntilAGrownUpAnswers() {
    var run = startScreen();
    tap(active("subscribeOpenButton"));
    // Attempt 0 taps a wrong answer and attempt 1 the right one; after the wrong answer the error
    // dialog is dismissed with button1, so the second round starts again from the start screen.
    for (var attempt = 0; attempt < 2; attempt++) {
      Assert.True(run.click("authorizeButton"));
      Assert.Equal("parentalGate", run.openScreen);
      var gate = active("parentalGate");
      // The question is the only child text ending in " = ?".
      var question = gate.GetComponentsInChildren<Text>().Select(t => t.text).First(t => t.EndsWith(" = ?"));
      // The suffix is stripped and the rest split on " x ", so a question of "7 x 5 = ?" gives the
      // factors [7, 5] and the answer "35".
      var factors = question.Replace(" = ?", "").Split(" x ").Select(int.Parse).ToArray();
      Assert.True(factors[0] >= 5 && factors[1] == 5);
      var buttons = gate.GetComponentsInChildren<ParentalButton>();
      Assert.Equal(6, buttons.Length);
      var answer = (factors[0] * factors[1]).ToString();
      var right = attempt == 1;
      // Picks the first button whose label matching the answer equals `right`: a wrong label when
      // right is false, the correct one when it is true.
      var button = buttons.First(b => (b.label.text == answer) == right);
      tap(button.gameObject);
      Assert.Equal("start", run.openScreen);
      // The bool cast uses Unity's object check, so this asserts whether `active` found an active
      // object with that name.
      Assert.Equal(right, (bool) active("openSubscriptionsButton"));
      Assert.Equal(!right, (bool) active("authorizeButton"));
      Assert.Equal(!right, shows("Wrong answer"));
      if (!right) tap(active("button1"));
    }
    // Passing the gate buys nothing: billing answers unpaid, so no subscription is active.
    Assert.True(active("subscribeTextNormalGO"));
    Assert.False(active("subscribeTextSubbedGO"));
  }

  // A child in the first session who has played a race (the very first race starts without menus).
  static void racedOnce() => PlayerPrefs.SetInt("races-since-installation", 1);

  [Fact]
  public void worldSelectOffersToUnlockTheLockedWorldWhichStaysLockedWithoutCoins() {
    // racedOnce is needed so that start opens worldSelect instead of sending the child straight
    // into a race.
    var run = startScreen(racedOnce);
    Assert.True(run.click("start"));
    Assert.Equal("worldSelect", run.openScreen);
    var worlds = active("worldSelect").GetComponentsInChildren<Assets.Code.Screens.WorldButton>();
    Assert.Equal(3, worlds.Length);
    Assert.False(worlds[0].transform.Find("locked").gameObject.activeSelf);
    // Of three worlds, the second is free this week.
    Assert.False(worlds[1].transform.Find("locked").gameObject.activeSelf);
    Assert.True(worlds[2].transform.Find("locked").gameObject.activeSelf);
    // Tapping the click child of the locked third world opens the unlock screen rather than the
    // world.
    tap(worlds[2].transform.Find("click").gameObject);
    Assert.Equal("worldUnlock", run.openScreen);
    // No coins yet and ads never fill: the child says no to buying coins, and the world stays locked.
    Assert.True(run.click("buyWithCoins"));
    Assert.True(shows("Not enough coins.\nDo you want to buy more?"));
    tap(active("button1"));
    Assert.False(shows("Not enough coins."));
    Assert.Null(active("watchAd"));
    Assert.True(worlds[2].transform.Find("locked").gameObject.activeSelf);
    // The store offers it at its price; billing, asked for the world's SKU, answers unpaid.
    Assert.Equal("$1.99", active("oneItemPrice").GetComponent<Text>().text);
    // logOf captures the log while the buy button is tapped and Gate.answer runs, and the captured
    // log must contain the unpaid line for the world3 SKU.
    Assert.Contains("Billing: world3 not paid", TestUtil.logOf(() => { tap(active("buyOneItem")); Gate.answer(); }));
    Assert.True(worlds[2].transform.Find("locked").gameObject.activeSelf);
  }

  [Fact]
  public void aReturningChildCollectsTheDailyRewardAfterStart() {
    // Adding tlp-game-first-session to the race count makes start open dailyRewards first, and
    // collecting there must lead on to worldSelect.
    var run = startScreen(() => { racedOnce(); PlayerPrefs.SetInt("tlp-game-first-session", 1); });
    Assert.True(run.click("start"));
    Assert.StartsWith("dailyRewards", run.openScreen);
    Assert.True(shows("Day 1") && shows("+ 50"));
    // Five reward cards are expected to be active at the same time.
    Assert.Equal(5, Host.allObjects().Count(g => g.activeInHierarchy && g.GetComponent<Assets.Code.Daily.DailyRewardBinding>()));
    Assert.True(run.click("collect"));
    Assert.Equal("worldSelect", run.openScreen);
    var coins = Host.allObjects().Single(g => g.name == "currencyText").GetComponent<Text>();
    Assert.Equal("50", coins.text);
  }

  // Back on the fourth day of a streak, today's card stands in the middle and the two days before it are ticked.
  [Fact]
  public void aReturningChildOnAStreakSeesTodayInTheMiddleAndTheDaysBeforeTicked() {
    // A streak of 3 with the last claim one day ago: the cards shown run from Day 2 to Day 6,
    // days[2] is Day 4 with the active background, and Day 2, Day 3 and Day 4 all carry a
    // checkmark.
    var run = startScreen(() => {
      racedOnce();
      PlayerPrefs.SetInt("tlp-game-first-session", 1);
      PrefVal.player.uinteger("daily-reward-streak", 0).value = 3;
      PrefVal.player.dateTime("daily-reward-last-claim", DateTime.MinValue).value = DateTime.Now.AddDays(-1);
    });
    Assert.True(run.click("start"));
    // The cards are sorted by sibling index so that the array follows their order on screen, not
    // the order in which Host.allObjects returns them.
    var days = Host.allObjects().Select(g => g.GetComponent<Assets.Code.Daily.DailyRewardBinding>())
      .Where(d => d && d.gameObject.activeInHierarchy).OrderBy(d => d.transform.GetSiblingIndex()).ToArray();
    Assert.Equal(new[] { "Day 2", "Day 3", "Day 4", "Day 5", "Day 6" }, days.Select(d => d.dayText.text));
    Assert.Equal(new[] { true, true, true, false, false }, days.Select(d => d.checkmark.activeSelf));
    Assert.True(days[2].activeBackground.activeSelf);
  }
}
