// Stand-in for the maker's game framework (com.beltelor.LORVARELGame): the loader's stages; configs come from the document shipped with the game.
using System;
using System.Collections.Immutable;
using System.Text.Json;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;

namespace com.beltelor.LORVARELGame {
  public static class LORVARELGameLoader {
    public static readonly Duration
      DEFAULT_WAIT_FOR_BACKGROUND_FETCH_FOR_CACHING = Duration.fromSeconds(3),
      DEFAULT_WAIT_FOR_CONFIGS_NOT_CACHED = Duration.fromSeconds(5),
      DEFAULT_WAIT_FOR_CONFIGS_CACHED = Duration.fromSeconds(1);

    public interface IImmediateConfigs<out Common, out Game> {
      Common gameCommon { get; }
      Game game { get; }
    }

    public interface IParseConfigsStageResult<out Common, out Game> {
      IImmediateConfigs<Common, Game> immediateConfigs { get; }
      IDelayedInitSubsystem<LORVARELConfig> lorvarelCfgSubsystem { get; }
      IDelayedInitSubsystem<TLPXPromoConfig> lorvarelXPromoCfgSubsystem { get; }

      IDelayedInitSubsystem<LORVARELAds> initLORVARELAds(
        LORVARELGame game, ITiming timing, GameEditorLORVARELAds editorAds, AdTargetingData targeting,
        ILog log, LORVARELAnalytics analytics, Fn<bool> somethingEverPurchased
      );
    }

    class Result<Common, Game> : IParseConfigsStageResult<Common, Game>, IImmediateConfigs<Common, Game> {
      public Common gameCommon { get; }
      public Game game { get; }
      public IImmediateConfigs<Common, Game> immediateConfigs => this;

      // The framework's own config and the cross-promotion list (which lists no games) need no server.
      public IDelayedInitSubsystem<LORVARELConfig> lorvarelCfgSubsystem { get; } =
        new DelayedInitSubsystem<LORVARELConfig>("LORVARELConfig", () => new LORVARELConfig().some());
      public IDelayedInitSubsystem<TLPXPromoConfig> lorvarelXPromoCfgSubsystem { get; } =
        new DelayedInitSubsystem<TLPXPromoConfig>("TLPXPromoConfig", () => new TLPXPromoConfig(
          ImmutableArray<XPromoGridButtonSettings>.Empty, new TLPXPromoSharedConfig(new Url(""))
        ).some());

      public Result(Common gameCommon, Game game) {
        this.gameCommon = gameCommon;
        this.game = game;
      }

      public IDelayedInitSubsystem<LORVARELAds> initLORVARELAds(
        LORVARELGame lorvarelGame, ITiming timing, GameEditorLORVARELAds editorAds, AdTargetingData targeting,
        ILog log, LORVARELAnalytics analytics, Fn<bool> somethingEverPurchased
      ) => new DelayedInitSubsystem<LORVARELAds>("LORVARELAds", () => new LORVARELAds().some());
    }

    // Geocoding finds nothing here.
    public static Future<Option<GeocodeResult>> deviceGeocoding(Duration timeout) =>
      Future.successful(Option<GeocodeResult>.None);

    // No config was fetched before, so none is cached.
    public static bool hasCachedConfig(CfgVer version) => false;

    public const string CONFIG_RESOURCE = "game-config";

    // Instead of the config server: the document shipped as Resources/game-config, whose "common" section and the
    // section named by the version (without its "-N" suffix) become the "common" and "game" of the fetched document.
    public static Future<Either<string, string>> fetchConfig(CfgVer version, CfgSubVer subversion, Duration maxWait) {
      var asset = Resources.Load<TextAsset>(CONFIG_RESOURCE);
      if (!asset) return Future.successful(F.left<string, string>($"No config document at Resources/{CONFIG_RESOURCE}"));
      var name = version.name;
      var key = name.Contains('-') ? name.Substring(0, name.LastIndexOf('-')) : name;
      try {
        using (var doc = JsonDocument.Parse(asset.text)) {
          var root = doc.RootElement;
          return Future.successful(
            root.TryGetProperty("common", out var common) && root.TryGetProperty(key, out var game)
              ? F.right<string, string>($"{{\"common\": {common.GetRawText()}, \"game\": {game.GetRawText()}}}")
              : F.left<string, string>($"The config document lacks \"common\" or \"{key}\"")
          );
        }
      }
      catch (JsonException e) { return Future.successful(F.left<string, string>($"Config document is not JSON: {e.Message}")); }
    }

    public static IParseConfigsStageResult<Common, Game> parseConfigsStage<Common, Game>(Common common, Game game) =>
      new Result<Common, Game>(common, game);

    // The document's root holds the common settings under "common" and the game's under "game".
    public static Either<string, IParseConfigsStageResult<Common, Game>> parseConfigs<Common, Game>(
      string document, Config.Parser<Common> commonParser, Config.Parser<Game> gameParser
    ) => Config.parse(document, Config.configParser.flatMapTry((path, root) =>
      parseConfigsStage(root.get("common", commonParser), root.get("game", gameParser))
    ));
  }
}
