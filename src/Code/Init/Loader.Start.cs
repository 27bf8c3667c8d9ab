/*
 * Starts the game from the loader scene. Start times the boot and waits for the device geocode;
 * afterwards the initialize coroutine fetches and parses the remote configs, loads the main scene
 * and runs its init stages. If the config fetch or parse fails, the game falls back to the
 * defaults for the build's flavor, which gameConfig chooses. Stage starts and ends feed both the
 * progress text and the timing log. The loader scene is unloaded and the returned action run only
 * once initialization reports that it has finished.
 */
using System;
using System.Collections;
using System.Collections.Immutable;
using System.Diagnostics;
using Assets.Code.Configuration;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Code.Init {
  public partial class Loader {
    /// <summary>
    /// Starts the stopwatch, and once the device geocode is known (or the wait for it is over)
    /// continues in afterGeocoding.
    /// </summary>
    public void Start() {
      total.Start();
      // Marks the start point of the timing log with a zero duration.
      registerTime("Start", new Duration(0));
      initPacketZoom();
      // Taken now so the loader scene can be unloaded once the main scene has taken over.
      var loaderScene = gameObject.scene;
      LORVARELGameLoader.deviceGeocoding(Duration.fromSeconds(waitForLocalGeocodingTimeout))
        .onComplete(geocoding => afterGeocoding(geocoding, loaderScene));
    }

    /// <summary>
    /// Parses the configs, loads the main scene, runs the main scene's init stages on the bar's last
    /// band and, once the game has initialized, leaves the loader scene.
    /// </summary>
    IEnumerator initialize(
      InitData initData, Option<Age> age, Promise<Fn<CurrentScreenInfo>> screenDataP, Scene loaderScene
    ) {
      slider.gameObject.SetActive(true);
      status.text = texts.startInitialization;
      loadProgress(Option<string>.None);
      onBootup(initData.analytics, age);

      var log = Log.@default;
      var cfgFetch = Stopwatch.StartNew();
      var cfgVer = gameCfgVer.getOrElse(() => unknownFlavor<CfgVersionData>());
      // The time allowed for the fetch depends on whether a config of this version is already
      // cached.
      var documentF = LORVARELGameLoader.fetchConfig(
        cfgVer.version, cfgVer.subversion, configFetchMaxTime(LORVARELGameLoader.hasCachedConfig(cfgVer.version))
      );
      while (!documentF.isCompleted) yield return null;
      // A config that can't be fetched or parsed is logged, and the game's defaults are used instead.
      LORVARELGameLoader.IParseConfigsStageResult<GameConfigCommon, IImmediateConfig> useDefaults(string error) {
        log.error($"[{nameof(Loader)}] Using the default configs: {error}");
        return LORVARELGameLoader.parseConfigsStage(DefaultGameConfigs.common, gameConfig.defaults);
      }
      // Both a failed fetch and a failed parse end in useDefaults, so the code always gets a
      // parsed stage.
      var parseConfigsStage = documentF.value.get.fold(useDefaults, document =>
        LORVARELGameLoader.parseConfigs(document, GameConfigCommon.parser, gameConfig.parser).fold(useDefaults, stage => stage)
      );
      registerTime("Configs parsed", Duration.fromSeconds((float) cfgFetch.Elapsed.TotalSeconds));
      // Completes the experiment-name promise from the parsed config, which may be the defaults.
      initData.experimentNameP.complete(parseConfigsStage.immediateConfigs.gameCommon.analytics.experimentName);

      yield return loadMain();
      // Main is looked up in the freshly loaded scene after loadMain finishes.
      var main = FindObjectOfType<Main>();

      var stageTime = new Stopwatch();
      // A single stopwatch serves all stages, so each stage is timed from its own start to its end
      // and stages are timed one at a time.
      var stageReporting = new StageReporting<InitStageName>(
        stage => {
          stageTime.Restart();
          loadProgress(stageNameToText(stage));
        },
        stage => registerTime(stage.ToString(), Duration.fromSeconds((float) stageTime.Elapsed.TotalSeconds))
      );
      yield return mainLoaded(main, stageReporting);
      setOptimizedDefaultUIShader(main.optimizedUIDefaultShader);

      // InitializationController completes this promise with the action to run once initialization
      // is done.
      var onInitializationFinishedF = Future<Action>.async(out var onInitializationFinishedP);
      // A promotion is passed only when the game data has one, the geocode is known and its
      // country matches the promotion's target.
      yield return InitializationController.init(
        new DisposableTracker(), stageReporting, main, parseConfigsStage,
        initData.analytics, analyticsSettings, new Timing(log), log,
        main.canvasCamera, controllerMouseCursor, controllerMouseCursorInScreens, age,
        new DataCollectionAllowedByLaw(age), () => false, initData.sweetPricing,
        main.gameData.greedyGamePromotion.value.flatMap(promotion =>
          initData.deviceGeocoding.flatMap(geocode => promotion.initFor(geocode.countryCode))
        ),
        onInitializationFinishedP, screenDataP, initData.deviceGeocoding, () => initData.deviceGeocoding
      );

      // The loader scene is unloaded before the finishing action runs.
      onInitializationFinishedF.onComplete(onFinished => {
        status.text = texts.loaded;
        slider.value = 1;
        registerTime("Initialized", new Duration(0));
        loaderAudioListener.enabled = false;
        SceneManager.UnloadSceneAsync(loaderScene);
        onFinished();
      });
    }

    /// <summary>
    /// The parser of the game-specific config that the build's flavor reads, and its defaults.
    /// </summary>
    static (Config.Parser<IImmediateConfig> parser, IImmediateConfig defaults) gameConfig {
      get {
        // Chooses by the build's flavor; any flavor without a case goes to unknownFlavor.
        switch (FKRsGeneratedBuildInfo.flavor) {
          case GameFlavor.FKR: return (
            FKRsGameConfig.parser.map((_, c) => (IImmediateConfig) c),
            DefaultGameConfigs.fkrs(Option<float>.None, Option<ImmutableArray<uint>>.None)
          );
          case GameFlavor.Advanced: return (
            AdvancedMotoGameConfig.parser.map((_, c) => (IImmediateConfig) c), DefaultGameConfigs.advanced
          );
          // The Pony flavor parses the config but ignores the result, always yielding the same
          // instance.
          case GameFlavor.Pony: return (
            Config.configParser.map((_, c) => (IImmediateConfig) PonyGameConfig.instance), PonyGameConfig.instance
          );
          default: return unknownFlavor<(Config.Parser<IImmediateConfig>, IImmediateConfig)>();
        }
      }
    }
  }
}
