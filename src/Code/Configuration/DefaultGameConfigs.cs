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
using static com.beltelor.LORVARELLib.Extensions.AnyExts;
using static Defines;
using ScreensSet = System.Collections.Immutable.ImmutableHashSet<Assets.Code.Screens.enums.ScreensEnum>;
using ScreenAdsData=System.Collections.Generic.Dictionary<Assets.Code.Screens.enums.ScreensEnum, com.beltelor.LORVARELGame.AdNetworks.ShowOfferwallScreenOpts>;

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
    /// and also sets pitchTextVariantIsA.
    /// </summary>
    static readonly RateUsData rateUs = new RateUsData(Duration.fromSeconds(120));
    static readonly SubscriptionData subscription = new SubscriptionData(Duration.fromSeconds(10), pitchTextVariantIsA: true);
    static readonly GeneralGameSettings generalGameSettings = new GeneralGameSettings(
      true,
      showBannerScreens,
      showOfferwallScreens,
      startScreenMoreGamesEnabled: false,
      startScreenRateUsEnabled: false
    );

    static readonly InitGameSettings initGameSettings = new InitGameSettings(initLORVARELConfigAtNthLevelLoad:1, initLORVARELAdsAtNthLevelLoad:1);

    /// <summary>
    /// Static field initializers run in textual order, so every field used here must be declared
    /// above it; declaring common earlier would pass null for the fields not yet initialised.
    /// </summary>
    public static readonly GameConfigCommon common = new GameConfigCommon(
      rateUs, subscription, generalGameSettings,
      init: initGameSettings,
      targetFPS: 60,
      analytics: new AnalyticsData(Option<string>.None),
      rewardedAdRequiredToWinCar: true,
      useAccelerometerToMoveSubscriptionKey: false,
      subscriptionUIEnabled: true
    );

    /// <summary>
    /// The fuel maximum of 5 and the 5-minute fuel wait are passed as named settings, and
    /// freeRefills is read from ALL_CONTENT_UNLOCKED, brought in by the static import of
    /// Defines.
    /// </summary>
    public static readonly AdvancedMotoGameConfig advanced = new AdvancedMotoGameConfig(
      new AdvancedSettings(
        maxFuel: 5,
        fuelWait: Duration.fromMinutes(5),
        freeRefills: ALL_CONTENT_UNLOCKED
      )
    );

    /// <summary>
    /// A new config is built on every call. When an override is None, its default is used: a base
    /// winning chance of 0.01, or guaranteed winning after 3, 10, 20 and 35. A Some override
    /// replaces that default wholesale. The unlock price range has equal bounds, so 25 * 60 gives a fixed
    /// 1500. The lottery box costs 500 coins and an additional car 1000, and a world costs
    /// 5000.
    /// </summary>
    public static FKRsGameConfig fkrs(Option<float> baseCarWinningChanceOverride, Option<ImmutableArray<uint>> guaranteedCarWinningAfterOverride)
      => new FKRsGameConfig(new FKRsGameCfgData(
        carSelectCfg: new CarSelectCfg(
          wrapCarouselAround: true,
          selectedPageItemsScale: 1.05f,
          adjacentToSelectedPageItemsScale: 0.7f,
          otherPagesItemsScale: 0.7f,
          spaceBetweenSelectedAndAdjacentPages: 860,
          spaceBetweenOtherPages: 660,
          itemsPerPage: 4u,
          new NewCarUnlockingModelCfg(6.hours(), carUnlockPriceRange: new Range(secondsMin: 25 * 60, secondsMax: 25 * 60))
        ),
        generalKids: new GeneralGameSettingsKids(
          worldUnlockDuration: 90,
          dayUnlocks: false
        ),
        coins: new CoinsSettings(
          lottery: new CoinsSettings.Lottery(
            boxPrice: 500,
            additionalCarPrice: 1000
          ),
          worldCoinPrice: 5000,
          screensToShowBuyBox: ImmutableArray.Create(ScreensEnum.CarSelect)
        ),
        levelFinishSettings: new LevelFinishRewards(
          baseCarWinningChance: baseCarWinningChanceOverride.getOrElse(0.01f),
          guaranteedCarWinningAfter: guaranteedCarWinningAfterOverride.getOrElse(ImmutableArray.Create(3u, 10u, 20u, 35u)),
          coinsPerUnit: 0.1f,
          randomBar: new FRange(-0.15f, 0.1f),
          finishRewardedCooldown: 2.minutes()
        ),
        miniGamesCfg: MiniGamesCfg.defaultCfg.some(),
        carCustomizationCfg: new CarCustomizationCfg(
          partUnlocksForAllCarsCfg: new PartUnlocksForAllCarsCfg(value:false), 
          baseCoinPrice: 100
        ).some()
      ));
  }
}
