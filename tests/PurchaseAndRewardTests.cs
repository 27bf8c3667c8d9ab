/*
 * Drives the game through its screens as a child or a grown-up would and checks what purchases and
 * the daily reward leave behind. Each test starts a fresh run with preferences seeded beforehand.
 * It then presses named buttons and steps the host so screens can finish changing. Both billing
 * flows, subscribing and buy-all, end in paidForByNobody, which expects the parental gate's
 * request to be waiting.
 */
using System;
using System.Linq;
using Assets.Code.Screens;
using Assets.Code.UI;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestUtil;

// World select's lock marks and buy-all, the daily reward's report, the subscription plans.
public class PurchaseAndRewardTests {
  /// <summary>
  /// Clicks, then steps 120 frames so the screen change has finished before the next assertion; a
  /// click that does not land fails the test here.
  /// </summary>
  static void tap(GameObject go) { Assert.True(Host.click(go)); Host.step(120); }

  // A child who has raced before presses play on the start screen (with what earlier sessions saved).
  static Run started(Action saved) {
    // The races count is saved before the caller's own values, so a test can overwrite it; the
    // three prompts are pressed in order and each must be on screen.
    var run = Run.start(() => { PlayerPrefs.SetInt("races-since-installation", 1); saved(); });
    foreach (var name in new[] { "agree", "confirm", "start" }) Assert.True(run.click(name), $"{name} on {run.openScreen}");
    return run;
  }

  [Fact]
  public void aWorldBoughtWithCoinsLosesItsLockMark() {
    var run = started(() => PlayerPrefs.SetInt("game-coins", 5000));
    // The last world button is taken as the locked one; its "locked" child is kept across the
    // purchase so the same object can be checked after the screens change.
    var locked = active("worldSelect").GetComponentsInChildren<WorldButton>().Last().transform.Find("locked").gameObject;
    Assert.True(locked.activeSelf);
    tap(locked.transform.parent.Find("click").gameObject);
    // Bought, the game goes back to world select and on to the world's car select.
    Assert.True(run.click("buyWithCoins") && run.click("button2"));
    Assert.StartsWith("carSelect", run.openScreen);
    Assert.False(locked.activeSelf);
  }

  [Fact]
  public void collectingTheDailyRewardIsReportedWithItsDay() {
    var log = TestUtil.logOf(() => {
      // With the first-session flag saved, pressing start lands on the daily rewards screen
      // instead of world select.
      var run = started(() => PlayerPrefs.SetInt("tlp-game-first-session", 1));
      Assert.StartsWith("dailyRewards", run.openScreen);
      Assert.True(run.click("collect"));
    });
    // The report is matched as plain text in everything logged while the block ran, so its name
    // and argument format must match exactly.
    Assert.Contains("claim_daily_reward {day_number=1}", log);
  }
  /// <summary>
  /// Only objects active in the hierarchy count; objects without a Text give null, and null never
  /// equals the text looked for.
  /// </summary>
  static bool shows(string text) => Host.allObjects().Any(g => g.activeInHierarchy && g.GetComponent<Text>()?.text == text);

  // Billing answers unpaid: the failure is told, and closed.
  static void paidForByNobody() {
    Gate.answer();
    Assert.True(shows("Purchase failed: The payment was not completed."));
    tap(active("button1"));
  }

  [Fact]
  public void aGrownUpSeesTheSubscriptionPlansAndATappedPlanIsAskedOfBilling() {
    var run = Run.start();
    Assert.True(run.click("agree") && run.click("confirm"));
    // Start is never pressed here, so the grown-up flow begins from the screen after consent:
    // subscribe, authorize and Gate.answer, then the subscriptions button.
    tap(active("subscribeOpenButton"));
    Assert.True(run.click("authorizeButton"));
    Gate.answer();
    tap(active("openSubscriptionsButton"));
    // The `b &&` test uses Unity's bool conversion to drop objects without the component, and
    // hidden windows' buttons are filtered out.
    var plans = Host.allObjects().Select(g => g.GetComponent<SubscriptionWindowSubscribeButton>()).Where(b => b && b.gameObject.activeInHierarchy).ToArray();
    // Each label is the period text, a space, then the price text, so "Year" and "$5.99/" give
    // "Year $5.99/".
    Assert.Equal(new[] { "Month $1.49/", "6 Months $3.99/", "Year $5.99/" },
      plans.Select(p => $"{p.transform.Find("period").GetComponent<Text>().text} {p.transform.Find("price").GetComponent<Text>().text}"));
    // In the asserted order, plans[2] is the yearly plan; its click forwarder is tapped instead of
    // the button itself.
    tap(plans[2].clickForwarder.gameObject);
    Assert.Equal("parentalGate", run.openScreen);
    paidForByNobody();
    // Once the failure is closed, the subscribe window shows its normal text again.
    Assert.True(active("subscribeTextNormalGO"));
  }

  [Fact]
  public void worldSelectOffersTheWholeGameAndATapAsksBillingForIt() {
    var run = started(() => { });
    Assert.Equal("worldSelect", run.openScreen);
    tap(active("buyAll"));
    Assert.Equal("parentalGate", run.openScreen);
    paidForByNobody();
    // No coins were seeded and billing never paid, so the last world keeps its lock mark.
    Assert.True(active("worldSelect").GetComponentsInChildren<WorldButton>().Last().transform.Find("locked").gameObject.activeSelf);
  }
}
