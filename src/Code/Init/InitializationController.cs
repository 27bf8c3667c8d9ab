using System;
using JetBrains.Annotations;
using System.Collections;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.sweet_pricing;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELGame.tlpiab.subscriptions;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Platform;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using UnityEngine.UI;
using static com.beltelor.LORVARELLib.Reactive.RxValOps;
using Object = UnityEngine.Object;

namespace Assets.Code.Init {
  public static class InitializationController {
    [NotNull] public static IEnumerator init(
      IDisposableTracker tracker, StageReporting<InitStageName> stageReporting,
      [CanBeNull] Main main,
      LORVARELGameLoader.IParseConfigsStageResult<GameConfigCommon, IImmediateConfig> parseConfigsStage,
      LORVARELAnalytics analytics, LORVARELAnalyticsSettings analyticsSettings, ITiming timing,
      ILog log,
      Camera canvasCamera,
      ControllerMouseCursor.Init controllerMouseCursor, IRxRef<bool> cmcInScreens,
      Option<Age> playerAge,
      DataCollectionAllowedByLaw dataCollectionAllowedByLaw,
      ScreenController.IgnoreBackClicks ignoreBackClicks,
      Option<SweetPricingInit> sweetPricingInit,
      Option<GreedyGamePromotion.Init> ggPromotion,
      Promise<Action> onInitializationFinishedP,
      Promise<Fn<CurrentScreenInfo>> screenDataP,
      Option<GeocodeResult> deviceGeocoding,
      Fn<Option<GeocodeResult>> getCurrentIPGeocoding
    ) {
      #region Util

      var gameData = main.gameData;
      var packageManager = PlatformPackageManager.packageManager;

      #endregion

      #region LORVARELGame creating

      stageReporting.start(InitStageName.InitLORVARELGame);
      yield return null;

      var lorvarelCfgSubsystem = parseConfigsStage.lorvarelCfgSubsystem;

      var lorvarelGame = initLORVARELGame(
        lorvarelCfgSubsystem.future, analytics, analyticsSettings, timing
      );

      ImmutableArray<IAP> iaps;
      using (timing.frameScope("iaps"))
        iaps = GeneratedBuildInfo.iapStore.fold(
          ImmutableArray<IAP>.Empty,
          store => gameData.allIAPs(store).Select(_ => _.iap).ToImmutableArray()
        );

      Option<SweetPricingInitialized> sweetPricing;

      using (timing.frameScope("sweetpricing")) {
        sweetPricing = GeneratedBuildInfo.iapStore
          .flatMap(store => sweetPricingToInitialized(store, sweetPricingInit, iaps));
        
        if(Log.d.isDebug()) Log.d.debug($"SweetPricing = {sweetPricing}");
      }

      Option<ITLPIAB> iabOpt;
      using (timing.frameScope("iab")) {
        iabOpt = GeneratedBuildInfo.iapStore.map(
          store => TLPIAB.create(
            analytics,
            PurchasesInitPart.iabOptions(store),
            iaps, sweetPricing, store
          )
        );
      }

      var subscriptionHandler = iabOpt.SelectMany(
        iab => SubscriptionHandler.factory.map(
          factory => (ISubscriptionHandler) factory(
            iab, "lorvarelKids",
            gameData.gameIAPs.subscriptionPlans.plans,
            analytics
          )
        ),
        (iab, handler) => handler
      );

      var subscriptionActive = subscriptionHandler.fold(
        RxVal.cached(false), _ => _.subscriptionActive
      );

      IDelayedInitSubsystem<TLPXPromoStatefulConfig> configXPromoSubsystem;
      using (timing.frameScope("xpromo_config")) {
        var firstXPromoInit = PrefVal.player.boolean("firstXPromoLoad", true);

        configXPromoSubsystem = createStatefulXPromoConfig(
          parseConfigsStage.lorvarelXPromoCfgSubsystem, analytics, deviceGeocoding, getCurrentIPGeocoding,
          () => firstXPromoInit.value, packageManager, () => subscriptionActive.value
        );
        configXPromoSubsystem.future.onComplete(_ => firstXPromoInit.value = false);
      }

      initChartboost();
      stageReporting.finish(InitStageName.InitLORVARELGame);

      #endregion

      #region ModelsInitPart

      stageReporting.start(InitStageName.ModelsInit);
      yield return null;

      IRxRef<bool> purchasedAll;
      UnlockedFeatures unlockedFeatures;
      IRxVal<bool> somethingPurchased;

      using (timing.frameScope("misc")) {
        if (!Defines.ALL_CONTENT_UNLOCKED) {
          purchasedAll = PrefVal.player.boolean("purchased-all", false);
        }
        else {
          purchasedAll = RxRef.a(true);
        }
        
        var anyOtherProSources = iabOpt.fold<IRxVal<bool>>(
          RxVal.cached(false), iab => iab.isPurchased(gameData.gameIAPs.fullGame)
        );

        var proEveryHow = anyOf(new IRxVal<bool>[] { purchasedAll, anyOtherProSources, subscriptionActive });

        unlockedFeatures = new UnlockedFeatures(proEveryHow, Defines.PRO, Defines.ALL_WORLDS_UNLOCKED, Application.platform);

        somethingPurchased = anyOf(new Option<IRxVal<bool>>[] {
          proEveryHow.some(),
          iabOpt.map(_ => _.isPurchased(gameData.gameIAPs.noAds)),
        }.Concat(
          F.opt(gameData as DataForGameTypeFKR).map(
            _ => _.currencyModule.buyCoins.SelectMany(iap => iabOpt.map(_2 => _2.isPurchased(iap)).asEnum())
          ).extract()
        ).flatten());

        foreach (var everyGameGreedyGamePromotion in ggPromotion)
          GreedyGameBillboard.textures = everyGameGreedyGamePromotion.billboardTextures;
      }

      var config_gameCommon = parseConfigsStage.immediateConfigs.gameCommon;
      var configGame = parseConfigsStage.immediateConfigs.game;

      ModelsInitPart modelsInitPart;
      using (timing.frameScope("ModelsInitPart"))
        modelsInitPart = new ModelsInitPart(
          gameData, 
          iabOpt.map(_ => _.upcast<ITLPIAB, IAPStateProvider>()),
          somethingPurchased, 
          lorvarelGame.analytics, timing, ggPromotion, unlockedFeatures, configGame
        );

      LazyVal<DialogFactory> dialogFactoryL;
      using (timing.frameScope("DialogFactory")) {
        dialogFactoryL = F.loggedLazy(
          "DialogFactory", () => new DialogFactory(main.canvasForeground, main.gameData.gamePrefabs.dialogPrefab)
        );
      }

      using (timing.frameScope("register to dconsole")) {
        DConsole.instance.onShow += dc => {
          var registrar = dc.registrarFor(nameof(InitializationController));
          registrar.registerToggle("purchasedAll", purchasedAll);
          registrar.register("somethingEverPurchased", () => modelsInitPart.somethingEverPurchased);
        };

        registerToDConsole(main, log, dialogFactoryL);
      }

      stageReporting.finish(InitStageName.ModelsInit);

      #endregion

      #region LORVARELAds init

      stageReporting.start(InitStageName.LORVARELAdsInit);

      var lorvarelAdsSubsystem = parseConfigsStage.initLORVARELAds(
        lorvarelGame, timing, GameEditorLORVARELAds.instance,
        new AdTargetingData(Option<Gender>.None, playerAge), log, lorvarelGame.analytics,
        () => modelsInitPart.somethingEverPurchased.value
      );

      if (config_gameCommon.init.initLORVARELAdsAtNthLevelLoad == 0) {
        if(log.isDebug()) log.debug("Trying to init LORVARELAds at load");
        lorvarelAdsSubsystem.tryInit();
      }

      stageReporting.finish(InitStageName.LORVARELAdsInit);

      var onLORVARELAdsInitChained = Parts.tlpgame_ads
        ? lorvarelAdsSubsystem.future.flatMap(_ => _.suicided.opt(F.unit).toFuture())
        : Future.successful(F.unit);

      #endregion

      #region Types

      var onScreenEvent = new Subject<ScreenEvent>();

      var mainControllerCommonArgs = new MainControllerCommonArgs(
        tracker, stageReporting, timing, gameData,
        main.background, main.menuTerrain, main.backgroundAudio, modelsInitPart, canvasCamera,
        controllerMouseCursor, cmcInScreens, dataCollectionAllowedByLaw,
        main.gyroBackgroundParent, main.mainCamera, 
        onInitializationFinishedP, screenDataP,
        subscriptionActive,
        new CarMaterialFactory(main.carPartShader, main.spine2ColorShader, useCache: true),
        main.defaultCarDriveAudio
      );

      var mainControllerArgs = new MainControllerInitArgs(
        main.screens, iabOpt, main.rateUs, main.additionalButtonsPanel, main.offerwallButtonPositions,
        unlockedFeatures, lorvarelGame.analytics, lorvarelAdsSubsystem, lorvarelCfgSubsystem, 
        config_gameCommon, 
        dialogFactoryL, onLORVARELAdsInitChained,
        configXPromoSubsystem,
        main.coinCollectSound, onScreenEvent,
        mainControllerCommonArgs,
        ignoreBackClicks, ggPromotion,
        main.loadingCoverBinding,
        subscriptionHandler
      );

      #endregion

      switch (FKRsGeneratedBuildInfo.flavor) {
        case GameFlavor.Advanced:
          yield return MainControllerAdvanced.init(
            mainControllerArgs,
            configGame.cast().to<AdvancedMotoGameConfig>(),
            main.gameData.cast().to<DataForGameTypeAdvanced>()
          );

          break;
        case GameFlavor.Pony:
          yield return MainControllerPony.init(
            mainControllerArgs,
            main.gameData.cast().to<DataForGameTypePony>());
          break;
        default:
          yield return MainControllerFKRs.init(
            mainControllerArgs,
            configGame.cast().to<FKRsGameConfig>(),
            main.gameData.cast().to<DataForGameTypeFKR>()
          );
          break;
      }
    }

    static IDelayedInitSubsystem<TLPXPromoStatefulConfig> createStatefulXPromoConfig(
      IDelayedInitSubsystem<TLPXPromoConfig> lorvarelXPromoCfgSubsystem, LORVARELAnalytics analytics,
      Option<GeocodeResult> deviceGeocoding,
      Fn<Option<GeocodeResult>> getCurrentIPGeocoding,
      Fn<bool> firstXPromoInit, IPlatformPackageManager packageManager, Fn<bool> subscriberToLorvarelKids
    ) {
      return lorvarelXPromoCfgSubsystem.map("TLPXPromoStateful", statelessConfig => {
        var geocodingRequired = false;
        var masterGeocoding = deviceGeocoding ||  getCurrentIPGeocoding();

        bool isInListedCountry(ImmutableList<string> whitelist) {
          geocodingRequired = true;
          return masterGeocoding.fold(false, _ => whitelist.Contains(_.countryCode));
        }

        var statefulConfig = new TLPXPromoStatefulConfig(
          statelessConfig.apps
            .Select(statelessButtonSettings => new XPromoGridButtonStatefulSettings(
              statelessButtonSettings,
              firstXPromoInit(),
              packageManager.hasAppInstalled(statelessButtonSettings.bundleIdentifier)
            ))
            .Where(buttonSettings => {
              return (subscriberToLorvarelKids() ? !buttonSettings.gridButtonSettings.isAd : !buttonSettings.isInstalled)
                     && buttonSettings.gridButtonSettings.countryWhitelist.fold(true, isInListedCountry)
                     && buttonSettings.gridButtonSettings.appWhitelist.fold(true, whitelist => {
                       return whitelist.Contains(GeneratedBuildInfo.bundleIdentifier);
                     });
            })
            .ToImmutableArray(),
          statelessConfig.shared
        ).some();

        if(geocodingRequired && masterGeocoding.isNone)
          analytics.report(new AE_Generic(AE_Generic.Kind.GeoLocationFailed));
        
        return statefulConfig;
      });
    }

    static Option<SweetPricingInitialized> sweetPricingToInitialized(
      IAP.Store store, Option<SweetPricingInit> sweetPricingInitOpt,
      ImmutableArray<IAP> iaps
    ) {
      return (Application.isEditor
          ? sweetPricingInitOpt.SelectMany(
            original => EditorSweetPricingCreator.a(original.agent, iaps),
            (original, editor) => new SweetPricingInit(editor, original.storeId)
          )
          : sweetPricingInitOpt
        ).flatMap(a => a.toInitialized(store, iaps));
    }

    static void registerToDConsole(Main main, ILog log, LazyVal<DialogFactory> dialogFactoryL) {
      DConsole.instance.onShow += dc => {
        var registrar = dc.registrarFor("DialogFactory");
        registrar.register(
          $"Show {nameof(RateUs)}",
          () => main.rateUs.show(force: true)
        );
        registrar.register(
          "Short info dialog", () => dialogFactoryL.strict.createShortInfo(
            "Works fine!", "Close", ModalDialog.ButtonColor.ORANGE
          )
        );
        registrar.register(
          "Chained dialog", () => {
            var dialogFactory = dialogFactoryL.strict;
            Act<string> step5 = input => ModalDialog.run(
              $"Step 5\n\n{input}", TheseBuilderExts.thiz(
                new ModalDialog.ButtonData("Close", ModalDialog.ButtonColor.GREEN)
              ).t<ModalDialog.ButtonData>(), dialogFactory.pool, ModalDialog.BA_NoOp.instance
            );
            Action step4 = () => ModalInputDialog.runInput(
              "Step 4", "Input things", F.these(
                new ModalInputDialog.ButtonData("Close", ModalDialog.ButtonColor.ORANGE),
                new ModalInputDialog.ButtonData("Next", ModalDialog.ButtonColor.GREEN, input => {
                  return new ModalDialog.BA_Code(() => {
                    log.debug($"Dialog input: {input}");
                    step5(input);
                  });
                })
              ), dialogFactory.pool, ModalDialog.BA_NoOp.instance
            );
            Action step3 = () => ModalDialog.run(
              "Step 3", F.these(
                new ModalDialog.ButtonData("Close", ModalDialog.ButtonColor.ORANGE),
                new ModalDialog.ButtonData("Next", ModalDialog.ButtonColor.GREEN, new ModalDialog.BA_Code(step4))
              ), dialogFactory.pool, ModalDialog.BA_NoOp.instance
            );
            Action step2 = () => ModalDialog.run(
              "Step 2", F.these(
                new ModalDialog.ButtonData("Close", ModalDialog.ButtonColor.ORANGE),
                new ModalDialog.ButtonData("Next", ModalDialog.ButtonColor.GREEN, new ModalDialog.BA_Code(step3))
              ), dialogFactory.pool, ModalDialog.BA_NoOp.instance
            );
            ModalDialog.run(
              "Step 1", F.these(
                new ModalDialog.ButtonData("Close", ModalDialog.ButtonColor.ORANGE),
                new ModalDialog.ButtonData("Next", ModalDialog.ButtonColor.GREEN, new ModalDialog.BA_Code(step2))
              ), dialogFactory.pool, ModalDialog.BA_NoOp.instance
            );
          }
        );
      };
    }

    static LORVARELGame initLORVARELGame(Future<LORVARELConfig> lorvarelConfig,
      LORVARELAnalytics analytics, LORVARELAnalyticsSettings analyticsSettings, ITiming timing) {
      timing.openScope("initLORVARELGame");
      var lorvarelGame = new LORVARELGame(
        isCrashTrackingEnabled: false,
        lorvarelConfig: lorvarelConfig,
        analytics: analytics, analyticsSettings: analyticsSettings,
        iTiming: timing.some(),
        hintingServiceCacheSize: -1
      );
      AnalyticsOnTrigger.analytics = lorvarelGame.analytics;
      timing.closeScope();
      return lorvarelGame;
    }

    static void initChartboost() {
      #if CHARTBOOST_ENABLED
      if(!Chartboost.wrapper.isInitialized) new GameObject("ChartboostInit", typeof(ChartboostInit));
      #endif
    }
  }
}
