/*
 * Reads the configuration shared across the game: rate-us delay, subscription offer, banner and
 * offerwall screens, startup thresholds, frame rate, A/B-test analytics and a few feature flags.
 * The top-level parser reads nine keys from one node and passes each sub-object to its own parser
 * declared in this struct. The screen-name parser is public and is also used by the kids-game
 * parser for its lottery screens. Because parsers reference fields declared after them, those
 * references stay inside lambdas, so they are read at parse time and not during static
 * initialization.
 */
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using Assets.Code.Screens.enums;

namespace Assets.Code.Configuration
{
    public struct GameConfigCommon
    {
        public const int version = 1;

        public static readonly CfgSubVer subversion = new CfgSubVer(2);

        public readonly RateUsData rateUs;

        public readonly SubscriptionData subscriptionData;

        public readonly GeneralGameSettings general;

        public readonly InitGameSettings init;

        public readonly int targetFPS;

        public readonly AnalyticsData analytics;

        public readonly bool rewardedAdRequiredToWinCar;

        public readonly bool useAccelerometerToMoveSubscriptionKey;

        public readonly bool subscriptionUIEnabled;

        public GameConfigCommon(
            RateUsData rateUs,
            SubscriptionData subscriptionData,
            GeneralGameSettings general,
            InitGameSettings init,
            int targetFPS,
            AnalyticsData analytics,
            bool rewardedAdRequiredToWinCar,
            bool useAccelerometerToMoveSubscriptionKey,
            bool subscriptionUIEnabled
        )
        {
            this.rateUs = rateUs;
            this.subscriptionData = subscriptionData;
            this.general = general;
            this.init = init;
            this.targetFPS = targetFPS;
            this.analytics = analytics;
            this.rewardedAdRequiredToWinCar = rewardedAdRequiredToWinCar;
            this.useAccelerometerToMoveSubscriptionKey = useAccelerometerToMoveSubscriptionKey;
            this.subscriptionUIEnabled = subscriptionUIEnabled;
        }

        /// <summary>
        /// Turns a screen name into ScreensEnum through parseScreensEnum. A name that it maps to
        /// None is not accepted.
        /// </summary>
        public static readonly Config.Parser<ScreensEnum> screensParser = Config.stringParser.flatMap(
            (path, s) => s.parseScreensEnum()
        );

        /// <summary>
        /// delay-time is a plain float in seconds (30 gives a 30-second Duration), whereas
        /// countdown-time below goes through Duration.configParser, so the two keys are written in
        /// different formats.
        /// </summary>
        public static readonly Config.Parser<RateUsData> rateUsParser = Config.configParser.flatMapTry(
            (path, cfg) => new RateUsData(
                Duration.fromSeconds(cfg.getFloat("delay-time"))
            )
        );

        public static readonly Config.Parser<SubscriptionData> subscriptionParser = Config.configParser.flatMapTry(
            (path, cfg) => new SubscriptionData(
                countdownTime: cfg.get("countdown-time", Duration.configParser),
                pitchTextVariantIsA: cfg.getBool("pitch-text-variant-is-a")
            )
        );

        /// <summary>
        /// The experiment name is kept only when it is non-empty and every listed capability
        /// parses. With ["x", "bogus"], where "bogus" is unknown, All returns false and
        /// abExperimentName becomes None. An empty capability list makes All return true, so the
        /// name is kept.
        /// </summary>
        public static readonly Config.Parser<AnalyticsData> analyticsParser = Config.configParser.flatMapTry(
            (path, cfg) => new AnalyticsData(
                experimentName: cfg.getString("experiment-name").nonEmptyOpt()
                    .filter(_ => cfg.getList("required-ab-test-capabilities", Config.stringParser)
                        .All(s => {
                            // All stops at the first unknown capability, so only that one is
                            // logged.
                            var opt = ABTestCapability_.parse(s);
                            // The isDebug check stops the interpolated message from being built
                            // when debug logging is off.
                            if(opt.isNone && Log.d.isDebug()) Log.d.debug($"Unknown A/B test capability: '{s}', skipping.");
                            return opt.isSome;
                        })
                    )
            )
        );

        /// <summary>
        /// Both values are unsigned level-load counts taken from the init object.
        /// </summary>
        public static readonly Config.Parser<InitGameSettings> initGameSettingsParser = Config.configParser.flatMapTry((
            (path, cfg) => new InitGameSettings(
                cfg.getUInt("tlp-config-at-nth-level-load"),
                cfg.getUInt("tlp-ads-at-nth-level-load")
            )
        ));

        /// <summary>
        /// Keys map to constructor arguments by name. The three booleans are read straight from the
        /// top-level node rather than from a sub-object.
        /// </summary>
        public static readonly Config.Parser<GameConfigCommon> parser = Config.configParser.flatMapTry(
            (path, cfg) => new GameConfigCommon(
                rateUs: cfg.get("rate-us", rateUsParser),
                subscriptionData: cfg.get("subscriptions", subscriptionParser),
                general: cfg.get("general-settings", generalGameSettingsParser),
                init: cfg.get("init", initGameSettingsParser),
                targetFPS: cfg.getInt("target-fps"),
                analytics: cfg.get("analytics", analyticsParser),
                rewardedAdRequiredToWinCar: cfg.getBool("rewarded-ad-required-to-win-a-car"),
                useAccelerometerToMoveSubscriptionKey: cfg.getBool("use-accelerometer-to-move-subscription-key"),
                subscriptionUIEnabled: cfg.getBool("subscription-ui-enabled")
            )
        );

        /// <summary>
        /// Banner screens go into a hash set, so a duplicate name collapses into one entry.
        /// Offerwall screens form a dictionary whose key is a screen and whose value is that
        /// screen's options object. The two start-screen flags are read with dotted keys from this
        /// same node.
        /// </summary>
        public static readonly Config.Parser<GeneralGameSettings> generalGameSettingsParser = Config.configParser.flatMapTry(
            (path, cfg) => new GeneralGameSettings(
                cfg.getBool("always-refresh-banner"),
                cfg.getList("show-banner-screens", screensParser).ToImmutableHashSet(),
                cfg.getDict(
                    "show-offerwall-screens",
                    screensParser,
                    showOfferwallScreenParser
                ),
                cfg.getBool("start-screen.more-games-enabled"),
                cfg.getBool("start-screen.rate-us-enabled")
            )
        );

        /// <summary>
        /// Each offerwall screen carries a map from ad network, parsed by AdNetwork_.cfgParser, to
        /// the ban mode that applies to it.
        /// </summary>
        public static readonly Config.Parser<ShowOfferwallScreenOpts> showOfferwallScreenParser = Config.configParser.flatMapTry(
            (path, cfg) => new ShowOfferwallScreenOpts(
                bannedAdNetworks: cfg.getDict(
                    "banned-ad-networks",
                    AdNetwork_.cfgParser,
                    banModeParser
                )
            )
        );

        /// <summary>
        /// Only these three exact lowercase strings are accepted. Anything else yields None.
        /// </summary>
        public static readonly Config.Parser<ShowOfferwallScreenOpts.BanMode> banModeParser = Config.stringParser.flatMap(
            (path, s) =>
                s == "game-handled" ? ShowOfferwallScreenOpts.BanMode.GameHandled.some() :
                s == "sdk-handled" ? ShowOfferwallScreenOpts.BanMode.SDKHandled.some() :
                s == "both" ? ShowOfferwallScreenOpts.BanMode.Both.some() :
                Option<ShowOfferwallScreenOpts.BanMode>.None
        );

        /// <summary>
        /// Renders every field, one after another, as name: value pairs in brackets after the type
        /// name.
        /// </summary>
        public override string ToString() =>
            $"{nameof(GameConfigCommon)}[" +
            $"{nameof(rateUs)}: {rateUs}, " +
            $"{nameof(subscriptionData)}: {subscriptionData}, " +
            $"{nameof(general)}: {general}, " +
            $"{nameof(init)}: {init}, " +
            $"{nameof(targetFPS)}: {targetFPS}, " +
            $"{nameof(analytics)}: {analytics}, " +
            $"{nameof(rewardedAdRequiredToWinCar)}: {rewardedAdRequiredToWinCar}, " +
            $"{nameof(useAccelerometerToMoveSubscriptionKey)}: {useAccelerometerToMoveSubscriptionKey}, " +
            $"{nameof(subscriptionUIEnabled)}: {subscriptionUIEnabled}" +
            $"]";
    }
}
