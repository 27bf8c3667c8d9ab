/*
 * Default configuration values are built once as static readonly fields. The banner screen set and
 * the per-screen offerwall options feed generalGameSettings, which joins the rate-us, subscription
 * and init settings in common, while advanced wraps the restart and ad-timing settings. fkrs
 * instead builds a fresh kids-game config on each call, filling car selection, coins, level-finish
 * rewards, mini-games and customization, and accepts two optional overrides for the winning-chance
 * values.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using Assets.Code.MiniGames;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Tutorial;
using static com.beltelor.LORVARELLib.Extensions.AnyExts;
using static Defines;
using ScreensSet = System.Collections.Immutable.ImmutableHashSet<Assets.Code.Screens.enums.ScreensEnum>;
using ScreenAdsData=System.Collections.Generic.Dictionary<Assets.Code.Screens.enums.ScreensEnum, ShowOfferwallScreenOpts>;

#pragma warning disable 649

namespace Assets.Code.Configuration {
  public static class DefaultGameConfigs {
    static readonly ScreensSet showBannerScreens = ImmutableHashSet.Create(
      ScreensEnum.Play,
      ScreensEnum.LevelFinished,
      ScreensEnum.CarSelect
    );
    /// <summary>
    /// One options instance with an empty ban map is shared by Start, CarSelect and LevelFinished,
    /// so only Shop carries a per-network ban, mapping Offerwall to SDKHandled.
    /// </summary>
    static readonly ShowOfferwallScreenOpts defaultShowOfferwallScreenOpts = new ShowOfferwallScreenOpts(new Dictionary<AdNetwork, ShowOfferwallScreenOpts.BanMode>());
    static readonly ScreenAdsData showOfferwallScreens = new ScreenAdsData {
      { 
        ScreensEnum.Start, 
        defaultShowOfferwallScreenOpts
      }, { 
        ScreensEnum.CarSelect, 
        defaultShowOfferwallScreenOpts
      }, { 
        ScreensEnum.Shop,
        new ShowOfferwallScreenOpts(new Dictionary<AdNetwork, ShowOfferwallScreenOpts.BanMode> {{ AdNetwork.Offerwall, ShowOfferwallScreenOpts.BanMode.SDKHandled }})
      },
      { ScreensEnum.LevelFinished, defaultShowOfferwallScreenOpts }
    };
    /// <summary>
    /// The rate-us data takes a 120-second duration, while the subscription below takes 10 seconds
    /// and also enables showPopupFromMenu.
    /// </summary>
    static readonly RateUsData rateUs = new RateUsData(Duration.fromSeconds(120));
    static readonly SubscriptionData subscription = new SubscriptionData(Duration.fromSeconds(10), showPopupFromMenu: true);
    static readonly GeneralGameSettings generalGameSettings = new GeneralGameSettings(
      true,
      showBannerScreens,
      showOfferwallScreens,
      useCrossPromo: false,
      bigRateUsDialogs: false
    );

    static readonly InitGameSettings initGameSettings = new InitGameSettings(minAppStartToSyncCount:1, minAppStartToSyncTimer:1);

    /// <summary>
    /// Static field initializers run in textual order, so every field used here must be declared
    /// above it; declaring common earlier would pass null for the fields not yet initialised.
    /// </summary>
    public static readonly GameConfigCommon common = new GameConfigCommon(
      rateUs, subscription, generalGameSettings,
      initGameSettings: initGameSettings,
      minLevelToStartOfferwall: 60,
      analyticsData: new AnalyticsData(Option<string>.None),
      equipCarResetMotoOnPotentialCollision: true,
      disableMainMenu: false,
      isCoinsFeatureAvailable: true
    );

    /// <summary>
    /// The restart count of 5 and the 5-minute duration are passed as named settings, and
    /// unlockAllContent is read from ALL_CONTENT_UNLOCKED, brought in by the static import of
    /// Defines.
    /// </summary>
    public static readonly AdvancedMotoGameConfig advanced = new AdvancedMotoGameConfig(
      new AdvancedSettings(
        requireRestartsToFinishLevel: 5,
        minimumTimeAfterRestartToShowAds: Duration.fromMinutes(5),
        unlockAllContent: ALL_CONTENT_UNLOCKED
      )
    );

    /// <summary>
    /// A new config is built on every call. When an override is None, its default is used: a base
    /// winning chance of 0.01, or guaranteed winning after 3, 10, 20 and 35. A Some override
    /// replaces that default wholesale. The unlock range has equal bounds, so 25 * 60 gives a fixed
    /// 1500 seconds. The clip reward lottery spans 500 to 1000 coins, and a level finish gives
    /// 5000.
    /// </summary>
    public static FKRsGameConfig fkrs(Option<float> baseCarWinningChanceOverride, Option<ImmutableArray<uint>> guaranteedCarWinningAfterOverride)
      => new FKRsGameConfig(new FKRsGameCfgData(
        carSelect: new CarSelectCfg(
          enableSameCarSelection: true,
          baseCarCostIncrementPerProblemCar: 1.05f,
          reshufflePriceMultiplierAdWatching: 0.7f,
          reshufflePriceMultiplierLevelCompleting: 0.7f,
          carThumbnailSizeMustBeAbove: 860,
          singleCarThumbnailSizeMustBeAbove: 660,
          defaultNotEqualCarsForReshuffle: 4u,
          new NewCarUnlockingModelCfg(6.hours(), individualWaitTimeSecondsRange: new Range(secondsMin: 25 * 60, secondsMax: 25 * 60))
        ),
        generalGameCfg: new GeneralGameSettingsKids(
          maxSfxThrottlePerSecond: 90,
          forceChinaCheckDebugOnly: false
        ),
        coinsGenerationCfg: new CoinsSettings(
          clipReward: new CoinsSettings.Lottery(
            minCoins: 500,
            maxCoins: 1000
          ),
          levelFinishReward: 5000,
          allowedScreens: ImmutableArray.Create(ScreensEnum.CarSelect)
        ),
        levelFinishRewards: new LevelFinishRewards(
          baseCarWinningChance: baseCarWinningChanceOverride.getOrElse(0.01f),
          guaranteedCarWinningAfter: guaranteedCarWinningAfterOverride.getOrElse(ImmutableArray.Create(3u, 10u, 20u, 35u)),
          chanceIncreasePerProblemCar: 0.1f,
          timeBasedProbabilityAdjustment: new FRange(-0.15f, 0.1f),
          updateCarUnlockProbabilityTimePeriod: 2.minutes()
        ),
        miniGames: MiniGamesCfg.defaultCfg.some(),
        carCustomizationCfg: new CarCustomizationCfg(
          partUnlocksForAllCars: new PartUnlocksForAllCarsCfg(enabled:false), 
          partsRequiredForAllOptionsUnlock: 100
        ).some()
      ));
  }
}
