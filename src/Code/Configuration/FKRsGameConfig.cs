/*
 * Game-specific configuration types and a parser for A/B test capability names. FKRsGameConfig
 * wraps one parsed FKRsGameCfgData and forwards each settings section through read-only
 * properties. Its parser is built by mapping the data parser's result into the wrapper.
 * NoGameSpecificConfig and PonyGameConfig are singletons that answer only the mini-games question,
 * one with nothing and one with a default value. ABTestCapability_.parse turns a capability key
 * into an enum value.
 */
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using JetBrains.Annotations;
using com.beltelor.LORVARELGame.Configuration;

namespace Assets.Code.Configuration {
  public sealed class FKRsGameConfig : IImmediateConfig, IGameSpecificConfig {
    public const uint version = 4;
    public static readonly CfgSubVer subversion = new CfgSubVer(2);

    /// <summary>
    /// Every property below reads straight from this one field, so the wrapper holds no separate
    /// copies of the sections.
    /// </summary>
    public readonly FKRsGameCfgData data;

    public CarSelectCfg carSelectCfg { get { return data.carSelectCfg; } }
    public GeneralGameSettingsKids generalKids { get { return data.generalKids; } }
    public CoinsSettings coins { get { return data.coins; } }
    public LevelFinishRewards levelFinishSettings { get { return data.levelFinishSettings; } }
    public Option<MiniGames.MiniGamesCfg> miniGames { get { return data.miniGamesCfg; } }
    public Option<CarCustomizationCfg> carCustomization { get { return data.carCustomizationCfg; } }

    public FKRsGameConfig(FKRsGameCfgData data) {
      this.data = data;
    }

    /// <summary>
    /// The data parser does all the parsing; the path argument is ignored and each parsed value is
    /// simply wrapped.
    /// </summary>
    public static readonly Config.Parser<FKRsGameConfig> parser =
      FKRsGameCfgData.parser.map((path, t) => new FKRsGameConfig(t));

    [PublicAPI] public override string ToString() => $"{GetType().Name}[{nameof(data)}: {data}]";
  }

  public class NoGameSpecificConfig : IImmediateConfig, IGameSpecificConfig {
    private NoGameSpecificConfig() { }
    public static NoGameSpecificConfig instance = new NoGameSpecificConfig();

    /// <summary>
    /// Always None, so callers see mini-games as absent for this config.
    /// </summary>
    public Option<MiniGames.MiniGamesCfg> miniGames { get { return Option<MiniGames.MiniGamesCfg>.None; } }
  }

  public class PonyGameConfig : IImmediateConfig, IGameSpecificConfig {
    /// <summary>
    /// Some wrapping default(MiniGames.MiniGamesCfg), so mini-games count as present while holding
    /// the type's default value.
    /// </summary>
    public Option<MiniGames.MiniGamesCfg> miniGames { get; } = F.some(default(MiniGames.MiniGamesCfg));
    private PonyGameConfig() { }
    public static readonly PonyGameConfig instance = new PonyGameConfig();
  }

  public static class ABTestCapability_ {
    /// <summary>
    /// Matching is exact and case-sensitive: "fps" gives FPS, but "FPS", an unknown key or null
    /// falls through to None.
    /// </summary>
    public static Option<ABTestCapability> parse(string s) {
      switch (s) {
        case "fps": return ABTestCapability.FPS.some();
        case "rewarded-ad-required-to-win-a-car":
          return ABTestCapability.RewardedAdRequiredToWinACar.some();
        case "subscription-countdown-time":
          return ABTestCapability.SubscriptionCountdownTime.some();
        case "subscription-pitch-text":
          return ABTestCapability.SubscriptionPitchText.some();
        case "mini-games-button":
          return ABTestCapability.MiniGamesButton.some();
        case "mini-games-monetization":
          return ABTestCapability.MiniGamesMonetization.some();
        case "subscription-key-movement-type":
          return ABTestCapability.SubscriptionKeyMovementType.some();
        case "fallback-banners":
          return ABTestCapability.FallbackBanners.some();
        case "car-customization":
          return ABTestCapability.CarCustomization.some();
      }
      return Option<ABTestCapability>.None;
    }
  }

  public struct AnalyticsData {
    public readonly Option<string> experimentName;
    /// <summary>
    /// The experiment name stays optional; ToString prints it alongside the type name.
    /// </summary>
    public AnalyticsData(Option<string> experimentName) { this.experimentName = experimentName; }
    [PublicAPI] public override string ToString() => $"{GetType().Name}[{nameof(experimentName)}: {experimentName}]";
  }
}
