// The game's daily rewards: a streak of days in a row on which the reward was claimed, and each day's reward.
using System;
using Assets.Code.Daily;
using Assets.Code.Init;
using Assets.Code.Screens;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Models {
  public class DailyRewardsModel {
    public class DailyReward {
      public class CoinReward {
        public readonly int amount;
        public CoinReward(int amount) { this.amount = amount; }
      }

      public class BoxReward {
        public readonly int amount;
        public BoxReward(int amount) { this.amount = amount; }
      }

      public readonly Either<CoinReward, BoxReward> reward;
      public DailyReward(Either<CoinReward, BoxReward> reward) { this.reward = reward; }
    }

    // Every fifth day of a streak gives a box, the days between give more coins each day.
    const int CYCLE = 5, COINS_PER_DAY = 50;

    readonly PrefVal<DateTime> lastClaim = PrefVal.player.dateTime("daily-reward-last-claim", DateTime.MinValue);
    readonly PrefVal<uint> streak = PrefVal.player.uinteger("daily-reward-streak", 0);
    readonly LORVARELAnalytics analytics;

    public DailyRewardsModel(LORVARELAnalytics analytics) { this.analytics = analytics; }

    static DateTime today => DateTime.Now.Date;

    public bool isDailyRewardAvailable => lastClaim.value.Date < today;
    // Now while a reward waits, else the midnight after the last claim.
    public DateTime nextRewardAvailableAt => isDailyRewardAvailable ? DateTime.Now : lastClaim.value.Date.AddDays(1);

    // Days in a row claimed up to today; a missed day starts it over.
    public uint streakLength => lastClaim.value.Date >= today.AddDays(-1) ? streak.value : 0;

    public DailyReward getDailyRewardByDay(int day) {
      var inCycle = (day - 1) % CYCLE + 1;
      return new DailyReward(inCycle == CYCLE
        ? new DailyReward.BoxReward(1).right().l<DailyReward.CoinReward>()
        : new DailyReward.CoinReward(inCycle * COINS_PER_DAY).left().r<DailyReward.BoxReward>()
      );
    }

    public void claimReward() {
      if (!isDailyRewardAvailable) return;
      streak.value = streakLength + 1;
      lastClaim.value = DateTime.Now;
      analytics.report(new AE_ClaimDailyReward(streak.value));
    }

    public void registerDConsole(DConsoleRegistrar registrar, LazyVal<DailyRewards.Init> screen, ScreenController sc) {
      registrar.register("streak", () => streakLength);
      registrar.register("make reward available", () => lastClaim.value = today.AddDays(-1));
      registrar.register("reset streak", () => { streak.value = 0; lastClaim.value = DateTime.MinValue; });
      registrar.register("show", () => sc.goToNextScreen(screen.strict));
    }
  }

  public class FKRsStateModel {
    public readonly GameCoinsModel gameCoins;
    public readonly GameFreeBoxesModel gameFreeBoxes = new GameFreeBoxesModel();
    public readonly DailyRewardsModel dailyRewardsModel;

    public FKRsStateModel(IRxVal<bool> rewardedAdAvailable, com.beltelor.LORVARELGame.Analytics.LORVARELAnalytics analytics) {
      gameCoins = new GameCoinsModel(rewardedAdAvailable);
      dailyRewardsModel = new DailyRewardsModel(analytics);
    }
  }
}
