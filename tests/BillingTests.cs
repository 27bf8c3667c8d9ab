using System.Linq;
using Assets.Code.Currency;
using Assets.Code.Screens;
using Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestUtil;

// What a child and a parent see of the store (billing answers unpaid) and of what one session leaves to the next.
public class BillingTests {
  static string text(string name) => active(name).GetComponent<Text>().text;
  static bool shows(string text) => Host.allObjects().Any(g => g.activeInHierarchy && g.GetComponent<Text>()?.text == text);
  static void tap(GameObject go) { Assert.True(Host.click(go)); Host.step(120); }

  // A returning child with the daily 50 coins can't afford the mystery box and is offered the coin packs.
  [Fact]
  public void aCoinPackTappedAndPaidForByNobodyLeavesTheCoinsUnchanged() {
    var run = Run.start(() => { PlayerPrefs.SetInt("races-since-installation", 1); PlayerPrefs.SetInt("tlp-game-first-session", 1); });
    foreach (var name in new[] { "agree", "confirm", "start", "collect" }) Assert.True(run.click(name));
    tap(active("worldSelect").GetComponentInChildren<WorldButton>().transform.Find("click").gameObject);
    Assert.True(run.click("lotteryButton(Clone)") && run.click("buyBoxButton"));
    Assert.True(shows("Not enough coins.\nDo you want to buy more?"));
    Assert.True(run.click("button2"));
    Assert.Equal("buyCoinsScreen(Clone)", run.openScreen);
    var pack = active("coinPack2").GetComponent<BuyCoinsButton>();
    Assert.Equal(new[] { "500", "+ 100 free!", "$3.99" }, new[] { pack.amount, pack.freeAmount, pack.price }.Select(t => t.text));
    tap(pack.button.gameObject);
    Assert.Equal("parentalGate", run.openScreen);
    Gate.answer();
    Assert.True(shows("Purchase failed: The payment was not completed."));
    tap(active("button1"));
    Assert.Equal("50", text("currencyText"));
    Assert.Equal(50, PlayerPrefs.GetInt("game-coins"));
  }

  [Fact]
  public void noAdsIsOfferedInSettingsAndATapBuysNothing() {
    var run = Run.start();
    Assert.True(run.click("agree") && run.click("confirm") && run.click("settings"));
    tap(active("noAds"));
    Gate.answer();
    Assert.True(shows("Purchase failed: The payment was not completed."));
    tap(active("button1"));
    Assert.True(active("noAds"));
  }

  // The free one of the three lockable mini-games is picked at random once, and the next session keeps it.
  [Fact]
  public void theNextSessionKeepsTheFreeMiniGame() {
    string free() => new[] { "matchShapes", "memory", "balloonPopping" }.Single(n => !active(n).transform.Find("locked").gameObject.activeSelf);
    var run = Run.start();
    Assert.True(run.click("agree") && run.click("confirm") && run.click("miniGames(Clone)"));
    var first = free();
    Assert.True(PlayerPrefs.HasKey("randomly-unlocked-minigame"));
    var saved = PlayerPrefs.GetString("randomly-unlocked-minigame");
    run = Run.start(() => PlayerPrefs.SetString("randomly-unlocked-minigame", saved));
    Assert.True(run.click("agree") && run.click("confirm") && run.click("miniGames(Clone)"));
    Assert.Equal(first, free());
  }
}
