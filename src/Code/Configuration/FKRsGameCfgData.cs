/*
 * Builds the kids-game section of the remote configuration by reading six sub-objects from one
 * config node, each through its own parser declared in this struct, and storing the results in a
 * struct of readonly fields. Mini-games and car customization are wrapped in Config.opt, so they
 * come back as Option values, while the other four keys are read directly. The parsers are static
 * readonly fields, and C# runs their initializers in textual order. Parsers declared further down
 * are therefore only referenced inside lambdas, where they are looked up when a config is parsed
 * rather than when the field is initialized.
 */
using System.Collections.Immutable;
using Assets.Code.MiniGames;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using Assets.Code.Screens.enums;

namespace Assets.Code.Configuration
{
    public struct FKRsGameCfgData
    {
        public readonly CarSelectCfg carSelectCfg;

        public readonly GeneralGameSettingsKids generalKids;

        public readonly CoinsSettings coins;

        public readonly LevelFinishRewards levelFinishSettings;

        public readonly Option<MiniGamesCfg> miniGamesCfg;

        public readonly Option<CarCustomizationCfg> carCustomizationCfg;

        public FKRsGameCfgData(
            CarSelectCfg carSelectCfg,
            GeneralGameSettingsKids generalKids,
            CoinsSettings coins,
            LevelFinishRewards levelFinishSettings,
            Option<MiniGamesCfg> miniGamesCfg,
            Option<CarCustomizationCfg> carCustomizationCfg
        )
        {
            this.carSelectCfg = carSelectCfg;
            this.generalKids = generalKids;
            this.coins = coins;
            this.levelFinishSettings = levelFinishSettings;
            this.miniGamesCfg = miniGamesCfg;
            this.carCustomizationCfg = carCustomizationCfg;
        }

        /// <summary>
        /// Every nested parser is referenced inside the lambda. Moving a reference such as
        /// Config.opt(miniGamesCfgParser) out of it would capture a field that is still null at
        /// that point, because that field is declared further down.
        /// </summary>
        public static readonly Config.Parser<FKRsGameCfgData> parser = Config.configParser.flatMapTry(
            (path, subConfig) => new FKRsGameCfgData(
                subConfig.get("car-select", carSelectCfgParser),
                subConfig.get("general-settings", generalGameSettingsKidsParser),
                subConfig.get("coin-prices", coinsSettingsParser),
                subConfig.get("level-finish-rewards", levelFinishRewardsParser),
                subConfig.get("mini-games", Config.opt(miniGamesCfgParser)),
                subConfig.get("car-customization", Config.opt(carCustomizationCfgParser))
            )
        );

        /// <summary>
        /// Scales are read as floats and spacing as signed ints, while items-per-page goes through
        /// getUInt. The new-car-unlocking block is handed to NewCarUnlockingModelCfg.parser from
        /// inside this same lambda.
        /// </summary>
        public static readonly Config.Parser<CarSelectCfg> carSelectCfgParser = Config.configParser.flatMapTry((
            (path, cfg) => new CarSelectCfg(
                cfg.getBool("wrap-carousel-around"),
                cfg.getFloat("selected-page-items-scale"),
                cfg.getFloat("adjacent-to-selected-page-items-scale"),
                cfg.getFloat("other-pages-items-scale"),
                cfg.getInt("space-between-selected-and-adjacent-pages"),
                cfg.getInt("space-between-other-pages"),
                cfg.getUInt("items-per-page"),
                cfg.get("new-car-unlocking", NewCarUnlockingModelCfg.parser)
            )
        ));

        public static readonly Config.Parser<GeneralGameSettingsKids> generalGameSettingsKidsParser = Config.configParser.flatMapTry((
            (path, cfg) => new GeneralGameSettingsKids(
                cfg.getFloat("world-unlock-duration-seconds"),
                cfg.getBool("day-unlocks")
            )
        ));

        /// <summary>
        /// The lottery's two prices are read as flat keys of the coin-prices object, not as a
        /// nested object. The screen list reuses GameConfigCommon.screensParser, so each entry must
        /// be a name that parseScreensEnum recognises.
        /// </summary>
        public static readonly Config.Parser<CoinsSettings> coinsSettingsParser = Config.configParser.flatMapTry(
            (path, cfg) => new CoinsSettings(
                new CoinsSettings.Lottery(
                    cfg.getInt("lottery-price"),
                    cfg.getInt("lottery-additional-car-price")
                ),
                cfg.getInt("unlock-world-coin-price"),
                cfg.getList("screens-to-show-buy-lottery-box-button", GameConfigCommon.screensParser).ToImmutableArray()
            )
        );

        /// <summary>
        /// guaranteed-car-win-after-x-plays is a list of unsigned ints, for example [3, 7], kept as
        /// an immutable array in config order. The cooldown is parsed by Duration.configParser
        /// instead of being read as a plain number.
        /// </summary>
        public static readonly Config.Parser<LevelFinishRewards> levelFinishRewardsParser = Config.configParser.flatMapTry(
            (path, cfg) => new LevelFinishRewards(
                cfg.getFloat("base-car-win-chance"),
                cfg.getList("guaranteed-car-win-after-x-plays", Config.uintParser).ToImmutableArray(),
                cfg.getFloat("coins-per-travelled-meter"),
                cfg.getFRange("coins-earned-random-range"),
                cfg.get("finish-reward-cooldown-duration", Duration.configParser)
            )
        );

        /// <summary>
        /// The button-type string is mapped by miniGamesButtonTypeParser, which this parser reaches
        /// inside its lambda because that field is declared below it.
        /// </summary>
        public static readonly Config.Parser<MiniGamesCfg> miniGamesCfgParser = Config.configParser.flatMapTry(
            (path, cfg) => new MiniGamesCfg(
                miniGamesButtonType: cfg.get("button-type", miniGamesButtonTypeParser),
                rewardedVideoMonetizationEnabled: cfg.getBool("rewarded-video-monetization-enabled"),
                bannerMonetizationEnabled: cfg.getBool("banner-monetization-enabled")
            )
        );

        /// <summary>
        /// Matching is exact and case-sensitive, so "Small" or "world only" falls through to None
        /// and the value is not accepted. Adding a new button type means adding a branch here.
        /// </summary>
        private static readonly Config.Parser<MiniGamesCfg.MiniGamesButtonType> miniGamesButtonTypeParser = Config.stringParser.flatMap((path, s) =>
            s == "small" ? MiniGamesCfg.MiniGamesButtonType.StartScreenSmall.some() :
            s == "large" ? MiniGamesCfg.MiniGamesButtonType.StartScreenLarge.some() :
            s == "small-and-world" ? MiniGamesCfg.MiniGamesButtonType.StartScreenSmallAndWorldSelect.some() :
            s == "large-and-world" ? MiniGamesCfg.MiniGamesButtonType.StartScreenLargeAndWorldSelect.some() :
            s == "world-only" ? MiniGamesCfg.MiniGamesButtonType.WorldSelectOnly.some() :
            Option<MiniGamesCfg.MiniGamesButtonType>.None
        );

        /// <summary>
        /// part-unlocks-for-all-cars is a flat boolean of this object and is wrapped in
        /// PartUnlocksForAllCarsCfg here. The base part price is read as an unsigned int.
        /// </summary>
        public static readonly Config.Parser<CarCustomizationCfg> carCustomizationCfgParser = Config.configParser.flatMapTry(
            (path, cfg) => new CarCustomizationCfg(
                new PartUnlocksForAllCarsCfg(cfg.getBool("part-unlocks-for-all-cars")),
                cfg.getUInt("base-part-coin-price")
            )
        );
    }
}
