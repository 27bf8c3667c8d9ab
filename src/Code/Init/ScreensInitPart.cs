/*
 * Wires the game's menu screens to each other and to ads, purchases, mini-games, the subscription
 * prompt and level loading. The constructor works out the optional mini-game setup and whether the
 * world select screen is used. init must then run once to build moreGames, screens, the
 * ScreenController sc and every reactive subscription, which are kept alive by tracker or by the
 * game objects they bind to. Each change of sc.active goes to screenChanged, which sets the
 * banner, offerwall, background, camera mask and buttons, while events on eventStream go to
 * handleScreenEvent. A race starts through loadSelectedLevel and loadLevel, which moves loadState
 * from MENU to LOADING to PLAYING, loads scenes asynchronously while driving the progress bar, and
 * calls afterLevelLoad to push the play screen; initSubscriptions needs init to have run first.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Cars;
using Assets.Code.Cars.assets;
using Assets.Code.Configuration;
using Assets.Code.Currency;
using Assets.Code.GameType;
using Assets.Code.MiniGames;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.MoreGames;
using Assets.Code.Screens.PlayUI;
using Assets.Code.Screens.Unlock;
using Assets.Code.UI;
using unity_setting_handles;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELLib.Net;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Data.scenes;
using com.beltelor.LORVARELLib.Data.typeclasses;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.ResourceReference;
using com.beltelor.LORVARELLib.Utilities;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;
using Option = com.beltelor.LORVARELLib.Functional.Option;
using static com.beltelor.LORVARELLib.Extensions.UIExts;

namespace Assets.Code.Init {
  public abstract class ScreensInitPart {
    /// <summary>
    /// Passed to sc.backToTags on restart, so the screen stack unwinds to the screen tagged Restart
    /// before the level reloads.
    /// </summary>
    private static readonly ImmutableSortedSet<ScreenTag> restartBackToTags = ImmutableSortedSet.Create(ScreenTag.Restart);
    [PublicAPI] public readonly ScreensInitPartArgs args;
    /// <summary>
    /// Captured from the main camera in the constructor, before screenChanged starts switching
    /// masks, and restored on every screen that does not use the menu background.
    /// </summary>
    readonly int defaultCullingMask;
    readonly int menuCullingMask = Layers.Menu.mask;

    /// <summary>
    /// The caller's extra screens plus the lazily built mini-games screen when mini-games are
    /// enabled; turned into an array so the Concat is evaluated once.
    /// </summary>
    private readonly IEnumerable<LazyVal<IScreen>> additionalScreens;
    /// <summary>
    /// Bundles the mini-game prefabs and data, the lazily created screen init and the config;
    /// equality and hashing cover all three fields.
    /// </summary>
    struct MiniGamesInitData : IEquatable<MiniGamesInitData> {
      [PublicAPI] public readonly MiniGamesData data;
      [PublicAPI] public readonly LazyVal<MiniGamesScreen.Init> init;
      public readonly MiniGamesCfg cfg;

      public MiniGamesInitData(
        MiniGamesData data, LazyVal<MiniGamesScreen.Init> init, MiniGamesCfg cfg
      ) {
        this.data = data;
        this.init = init;
        this.cfg = cfg;
      }

      public override string ToString() => $"MiniGamesInitData(data: {data}, init: {init}, cfg: {cfg})";

      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          // Each step multiplies the running hash by 397 and xors in the next field, so field
          // order affects the result; a null reference field adds 0.
          hashCode = (hashCode * 397) ^ (data == null ? 0 : data.GetHashCode());
          hashCode = (hashCode * 397) ^ (init == null ? 0 : init.GetHashCode());
          hashCode = (hashCode * 397) ^ cfg.GetHashCode();
          return hashCode;
        }
      }

      public bool Equals(MiniGamesInitData other) =>
        data.Equals(other.data)
        && init.Equals(other.init)
        && cfg.Equals(other.cfg);

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        // Null or a different type gives false; a boxed MiniGamesInitData is unboxed and compared
        // field by field.
        return obj is MiniGamesInitData && Equals((MiniGamesInitData) obj);
      }

      public static bool operator ==(MiniGamesInitData left, MiniGamesInitData right) => left.Equals(right);

      public static bool operator !=(MiniGamesInitData left, MiniGamesInitData right) => !left.Equals(right);
    }

    /// <summary>
    /// Some only when game data has mini-game data, the game config enables mini-games and at least
    /// one car supports them.
    /// </summary>
    readonly Option<MiniGamesInitData> miniGamesOpt;

    /// <summary>
    /// Builds the world-select mini-games button under the given parent and returns it together
    /// with its click subscription, so the caller can dispose it.
    /// </summary>
    public delegate Tpl<MiniGamesWorldButton, ISubscription> CreateMiniGamesWorldFn(Transform parent);

    protected ScreensInitPart(
      ScreensInitPartArgs args,
      IEnumerable<LazyVal<IScreen>> additionalScreens
    ) {
      this.args = args;
      // Read before any screen switches the mask, so this is the camera's own mask.
      defaultCullingMask = args.mainCamera.cullingMask;
      if (args.gameData.miniGamesData.isNone && Log.d.isDebug()) Log.d.debug("Not starting mini games, mini game data is empty.");
      // Each flatMap returns None to stop the chain, and each stage logs why mini-games were not
      // started.
      miniGamesOpt = args.gameData.miniGamesData
        .flatMap(_ => {
          var cfgOpt = args.gameConfig.miniGames;
          if (cfgOpt.isNone && Log.d.isDebug()) Log.d.debug("Not starting mini games, because they are turned off from config.");
          // Pairs the mini-game data with the config so the next stage has both.
          return cfgOpt.map(cfg => F.t(_, cfg));
        })
        .flatMap(minigames => {
          // Takes the bindings of cars flagged supportsMiniGames; toNonEmpty gives None for an
          // empty list, which turns mini-games off and logs an error.
          var carsOpt = args.allCars.models.Where(car => car.binding.supportsMiniGames).Select(car => car.binding).ToImmutableList().toNonEmpty();
          if (carsOpt.isNone) Log.d.error("Can't start mini games because cars are empty!");
          return carsOpt.map(carsNonEmpty => {
            if (Log.d.isDebug()) Log.d.debug("Initializing mini games with " + carsNonEmpty.a.Count + " cars");
            var data = minigames._1;
            var cfg = minigames._2;
            return new MiniGamesInitData(
              data, F.loggedLazy(
                "MiniGamesScreen", () => new MiniGamesScreen.Init(
                  data.screenPrefab.clone(), args.loading,
                  carsNonEmpty, eventStream, args.mainCamera,
                  dialogFactory, cfg, adsPart.ads,
                  args.unlockedFeatures, adsPart.bannerIsShowing,
                  args.carMaterialFactory, args.defaultCarDriveAudio
                )
              ),
              cfg
            );
          });
        });
      // Adds the mini-games init, upcast to IScreen, to the caller's screens; with no mini-games
      // nothing is added.
      this.additionalScreens = additionalScreens
        .Concat(miniGamesOpt.map(t => t.init.upcast<MiniGamesScreen.Init, IScreen>()))
        .ToArray();
      selectedWorld = args.selectedWorld;
      // Counts of level loads at which lorvarelConfig and the ads subsystem get tryInit; they are
      // compared inside finish in loadLevel.
      loadLORVARELConfigAt = args.gameConfigCommon.init.initLORVARELConfigAtNthLevelLoad;
      loadLORVARELAdsAt = args.gameConfigCommon.init.initLORVARELAdsAtNthLevelLoad;
      // False when mini-games config is None, otherwise whether its button type should appear on
      // world select.
      var anyMiniGameInWorldSelect =
        args.gameConfig.miniGames.fold(false, a => a.miniGamesButtonType.showInWorldSelect());
      // World select is used when there is more than one world, or when the mini-games button must
      // appear there; for example, a single world with a world-select button still shows the
      // screen.
      useWorldSelectScreen = wModels.Length > 1 | anyMiniGameInWorldSelect;
      // Rate-us receives the lorvarelConfig future, so it can act once that config finishes
      // initializing.
      rateUs.init(lorvarelConfig.future, args.gameConfigCommon, dialogFactory);
    }

    /// <summary>
    /// Builds every screen and binding and must be called once, after construction and before
    /// initSubscriptions. The order inside matters: moreGames before screens, and screens and sc
    /// before anything that subscribes to them.
    /// </summary>
    public virtual void init(
      Camera canvasCamera,
      ControllerMouseCursor.Init controllerMouseCursor,
      IRxRef<bool> cmcInScreens,
      DataCollectionAllowedByLaw dataCollectionAllowedByLaw,
      Promise<Fn<CurrentScreenInfo>> screenDataP,
      ITiming timing, IRxVal<bool> subscribedToValsaViaKids
    ) {
      using (timing.frameScope("moreGames")) {
        // Built first because its screens are passed into ScreensBinding.Init below.
        moreGames = new TryMoreGamesLORVARELModule.Init(
          gameData.tryMoreGamesLORVARELModule, analytics, args.lorvarelXPromoConfig,
          eventStream, canvasCamera, controllerMouseCursor.cursorPosition,
          gameData.voiceOver.flatMap(_ => _.finishedAllLevels), subscribedToValsaViaKids
        );
      }
      using (timing.frameScope("screens")) {
        screens = new ScreensBinding.Init(
          args.screens, additionalScreens.Concat(moreGames.screens),
          startScreen => new StartScreen.Init(
            startScreen, args.lorvarelXPromoConfig, gameData.logoUiPrefab, gameData.playIcon,
            analytics, eventStream, args.ggPromotion,
            miniGamesOpt.flatMap<StartScreen.Init.CreateMiniGameButton>(miniGames => {
              var type = miniGames.cfg.miniGamesButtonType;
              return (type.showStartScreenSmallButton() ? miniGames.data.buttonPrefabSmall.some() :
                type.showStartScreenLargeButton() ? miniGames.data.buttonPrefabLarge.some() : F.none<UIClickForwarder>()
              ).map<StartScreen.Init.CreateMiniGameButton>(prefab => (small, large) => {
                // The start screen offers both slots; the button is cloned into the slot that
                // matches the type, and that slot is returned.
                var rt = type.showStartScreenSmallButton() ? small : large;
                // The identity extractor fits here because the prefab is already the
                // UIClickForwarder.
                createMiniGamesBtn(prefab, rt, miniGames, _ => _);
                return rt;
              });
            }),
            args.unlockedFeatures
          ),
          settingsScreen => new SettingsScreen.Init(settingsScreen, iabOpt, args.analytics, eventStream),
          parentalGate => new ParentalGateScreen.Init(parentalGate, analytics, dialogFactory, eventStream),
          wModels, selectedWorld, analytics, args.gameConfig, args.gameConfigCommon, adsPart.ads,
          runOnEveryScreen, eventStream,
          gameData.gamePrefabs.pausePrefab,
          gameData.gamePrefabs.revivePopupPrefab,
          gameCoinsTpl.map(t => t._1),
          gameData.voiceOver.flatMap(_ => _.watchAdToGetMoreCoins), args.mainCamera, canvasCamera,
          controllerMouseCursor.cursorPosition, dataCollectionAllowedByLaw, dialogFactory,
          args.carUnlocksController, args.ggPromotion, miniGamesOpt.flatMap(miniGames =>
            miniGames.cfg.miniGamesButtonType.showInWorldSelect()
              .opt(() => new CreateMiniGamesWorldFn(parent =>
                createMiniGamesBtn(
                  miniGames.data.buttonPrefabWorld, parent, miniGames, _ => _.clickForwarder
                )
              ))
          ), iabOpt, args.carMaterialFactory
        );
      }
      using (timing.frameScope("ScreenController")) {
        // Back presses are ignored when the subscription prompt consumes them, when args says so,
        // or while a level is loading. The subscription's handleBack is asked first, and the later
        // checks are skipped once it returns true.
        sc = new ScreenController(
          analytics, eventStream, new ScreenController.IgnoreBackClicks(() =>
            subscriptionOpt.exists(s => s.handleBack()) || args.ignoreBackPresses()
            || loadState == LoadState.LOADING
          )
        );
      }
      // Background colors of the currently selected world, updated whenever the world changes.
      var backgroundRx = 
          selectedWorld.map(wm => wm.binding.backgroundColors.value);

      // The black background shows only when the active screen uses the background and the world
      // defines colors.
      sc.active.zip(backgroundRx, (screen, bgColors) =>
        screen.useBackground && bgColors.isSome
      ).subscribe(
        screens.blackBackground.gameObject,
        screens.blackBackground.gameObject.SetActive
      );
      
      // A world without colors leaves the previous colors in place, because the loop runs only for
      // Some.
      backgroundRx.subscribe(tracker, backgroundColorsOpt => {
        foreach (var bgColors in backgroundColorsOpt) {
          screens.blackBackground.color = bgColors.blackBackgroundColor;
          screens.whiteBackground.color = bgColors.whiteBackgroundColor;
        }
      });
      
      // The function is evaluated on demand, so it always describes the screen that is active at
      // that moment.
      screenDataP.complete(() => {
        var screen = sc.active.value;
        return new CurrentScreenInfo(
          screen.screenType.str(),
          subscriptionOpt.flatMap(_ => _.isVisibleAndExpanded).filter(_ => _)
          .map(_ => "subs").join(screen.analyticsAdditionalData, (a, b) => $"{a}|{b}")
        );
      });
      sc.active.subscribe(tracker, screen => LORVARELSettings.currentScreen = screen.ToString().some());
      // Cloned into additionalButtonsPanel, so it sits outside any single screen and its
      // visibility is set in screenChanged.
      backButton = gameData.gamePrefabs.backButton.clone(parent: additionalButtonsPanel);
      backButton.gameObject.uiClick().subscribe(backButton.gameObject, _ => {
        analytics.report(new AE_UIButtonClick("Back"));
        sc.userClickedBack();
      });
      screens.start.start.onClick.subscribe(screens.start.gameObject, _ => {
        analytics.report(new AE_UIButtonClick("Start"));
        // The very first race after install skips selection: it takes the selected world's first
        // car skin and level 1 and loads the level straight away.
        if (gamePrefs.firstSession && gamePrefs.racesSinceInstallation == 0) {
          selectedCar = selectedWorld.value.carsSkinModels.a.First().some();
          selectedLevelNumber = new LevelNumber(1);
          loadSelectedLevel();
        }
        else {
          // Otherwise goes to world select or car select, as onStartClickChangeScreen decides.
          sc.goToNextScreen(onStartClickChangeScreen);
        }
      });
      // Runs once the level-finished screen exists and hooks up its car-change, interstitial and
      // rate-us streams.
      screens.levelFinished.onComplete(screenRx => {
        screenRx
          .flatMap(_ => _.selectNewCar)
          .subscribe(tracker, selectACar);
        screenRx
          .flatMap(_ => _.showInterstitial)
          .subscribe(tracker, _ => {
            // The interstitial is requested only when an ads instance exists, and the current
            // screen name is passed for analytics.
            foreach (var ads in adsPart.ads.value)
              ads.showInterstitial(screenRx.value.analyticsScreenName());
          });
        screenRx
          .flatMap(_ => _.showRateUs)
          .subscribe(rateUs.gameObject, _ => rateUs.show(false));
      });
      screens.worldSelect.onComplete(s => {
        s.worldClick.subscribe(tracker, w => {
          // Clicks are ignored unless world select is the active screen.
          if (sc.active.value != s) return;
          selectedWorld.value = w;
          // A world counts as playable when it is permanently unlocked or unlocked for a time.
          var isUnlocked = w.isUnlocked || w.isUnlockedTimed;
          analytics.report(new AE_WorldSelected(selectedWorld.value.name, !isUnlocked));
          if (isUnlocked) sc.goToNextScreen(onWorldSelectClickChangeScreen);
          else {
            // A locked world opens the unlock screen only if that screen has buttons to offer;
            // otherwise a no-connection dialog is shown.
            var screen = screens.worldUnlock.strict;
            if (screen.hasActiveButtons)
              sc.goToNextScreen(screen);
            else
              dialogFactory.strict.createShortInfo("No connection to the Internet", "Close");
          }
        });
      });
      screens.levelSelect.onComplete(screenRx => {
        screenRx.flatMap(_ => _.levelStart).subscribe(
          tracker,
          level => {
            // Level starts the world does not allow are dropped without any feedback.
            if (!selectedWorld.value.canPlayLevel(level)) return;
            selectedLevelNumber = (LevelNumber) level;
            loadSelectedLevel();
          });
      });
      // Screen events are handled at most once per frame; a second event in the same frame is
      // dropped without logging.
      int lastScreenEventFrame = int.MinValue;
      // Follows the active screen's own blockScreenEvents flag, so blocking changes with each
      // screen.
      var blockScreenEvents = sc.active.flatMap(s => s.blockScreenEvents);
      sc.eventStream.subscribe(tracker, e => {
        // Blocked events are only logged and do not count toward the per-frame limit.
        if (blockScreenEvents.value) {
          if (Log.d.isDebug()) Log.d.debug($"Screen Controller event blocked: {e}");
        }
        else {
          if (lastScreenEventFrame == Time.frameCount) return;
          lastScreenEventFrame = Time.frameCount;
          if (Log.d.isDebug()) Log.d.debug($"Screen Controller event: {e}");
          var handled = handleScreenEvent(e);
          // handleScreenEvent returns false for event types it does not know, which is logged as
          // an error.
          if (!handled) Log.d.error($"Unhandled screen event: {e}");
        }
      });
      // Reset before the first screenChanged call, so the banner logic starts from a not-showing
      // state.
      isBannerShowing.value = false;
      settingsButton = screens.start.settings;
      settingsButton.gameObject.uiClick().subscribe(settingsButton.gameObject, _ => {
        sc.goToNextScreen(screens.settings.strict);
      });
      var noAdsButton = screens.settings.project(_ => _.noAds);
      // True only when an IAB instance exists and its billingSupported value resolves to Some;
      // without IAB it is a constant false.
      var isBillingSupportedRx = iabOpt.map(_ => _.billingSupported.toRxVal().map(__ => Option.flatten(__).isSome))
                                       .getOrElse(RxVal.cached(false));
      noAdsButton.onComplete(btn => {
        // Hidden at once, then shown only while the ads part wants the button, billing is
        // supported and nothing has ever been purchased.
        btn.gameObject.SetActive(false);
        args.adsPart.showNoAdsButton.zip(isBillingSupportedRx, args.somethingEverPurchased, (_showNoAdsButton, billingSupported, somethingEverPurchased) =>
            _showNoAdsButton && billingSupported && !somethingEverPurchased
        ).subscribe(
          btn.gameObject,
          btn.gameObject.SetActive
        );
      });
      screens.settings.onComplete(screen => screen.close.onClick.subscribe(
        screen.gameObject, _ => {
          analytics.report(new AE_UIButtonClick("Close Settings"));
          sc.userClickedBack();
        }
      ));
      // Screens that use the menu background move the camera to the world's menu camera position;
      // other screens leave the camera where it is.
      sc.active.zip(selectedWorld, F.t).subscribe(tracker, t => {
        var (screen, world) = t;
        if (screen.useBackground) {
          args.mainCamera.transform.position = world.binding.menuCameraPosition;
        }
      });
      // The start screen's cross-promo shows only when there is no banner, no offerwall button, no
      // loaded offerwall, and the build has a more-games URL.
      isBannerShowing.zip(doShowOfferwallButton, adsPart.offerwallF.toRxVal(),
        (bannerShowing, showOfferwallButton, offerwallOpt) =>
          !bannerShowing && !showOfferwallButton && !offerwallOpt.isSome && GeneratedBuildInfo.moreGamesUrl.isSome
      ).subscribe(screens.start.gameObject, screens.start.setTLPXPromoVisible);
      // True only while a PlayScreen instance exists and its pause state is PLAYING; no instance
      // or no pause state gives false.
      var isPlaying = PlayScreen.rxInstance
        .map(levelInitOpt => levelInitOpt.map(levelInit => levelInit.pauseState))
        .optFlatMap(_ => _)
        .map(pauseStateOpt => pauseStateOpt.fold(false, ps => ps == PlayUI.PauseState.PLAYING));
      // The controller cursor is enabled in screens only when neither a race is playing nor
      // loading is active.
      isPlaying.zip(args.loading.isActive, (_isPlaying, _loadingActive) => !_isPlaying && !_loadingActive)
        .subscribe(tracker, show => cmcInScreens.value = show);
      // Subscribed last because screenChanged uses settingsButton and backButton, which are
      // assigned above.
      sc.active.subscribe(tracker, screenChanged);
    }

    /// <summary>
    /// Passed to ScreensBinding.Init as a per-screen hook; the base version does nothing.
    /// </summary>
    protected virtual void runOnEveryScreen(IScreen screen) { }

    /// <summary>
    /// Stores the car, loads its assets asynchronously so the select sound plays once they are
    /// ready, reports the choice and opens level select.
    /// </summary>
    protected void selectACar(CarsSkinModel car) {
      selectedCar = car.some();
      car.binding.assetLoader.strict.loadASync()._2.onComplete(assets => stopAndPlaySound(assets.carSelectSound));
      analytics.report(new AE_CarSelected(car.binding.uniqueIdentifier));
      sc.goToNextScreen(screens.levelSelect.strict.value);
    }

    /// <summary>
    /// Applies per-screen state each time the active screen changes: world reset, banner and
    /// offerwall, rate-us, buttons, terrain, camera mask and load state.
    /// </summary>
    protected virtual void screenChanged(IUsableScreen screen) {
      if (screen.screenType == ScreensEnum.Start) {
        // Returning to the start screen always resets the selected world to the first world.
        selectedWorld.value = wModels[0];
      }

      var showAds = screen.isScreenNameInList(adsPart.showBannerScreens);
      isStartScreen.value = screen is IStartScreen;

      // A loaded offerwall is kept only if the ads part's offerwall options for this screen allow
      // it.
      var offerwallOpt = adsPart.offerwallF.value.filter(ow => adsPart.showOfferwallScreens.get(screen.screenType).exists(opts => opts.shouldShowOfferwall(ow)));
      {
        var doShow = showAds;
        foreach (var ads in adsPart.ads.value) {

          // Screens that are not in the banner list hide the banner. Listed screens request a
          // banner only when none is showing or alwaysRefreshBanner is set, and isBannerShowing
          // records whether showBanner returned Some.
          if (!doShow) {
            ads.hideBanner();
            isBannerShowing.value = false;
          }
          else if (!isBannerShowing.value || adsPart.alwaysRefreshBanner)
            isBannerShowing.value = ads.showBanner(screen.analyticsScreenName()).isSome;
        }

        foreach (var offerwall in adsPart.offerwallF.value)
        {
          // The offerwall button object is active only for the fns (Left) variant, on a screen
          // without a banner, and when the offerwall is allowed.
          adsPart.offerwall.gameObject.SetActive(offerwall.fns.isLeft && !doShow && offerwallOpt.isSome);
          // The offerwall state is only updated on screens without a banner; banner screens leave
          // doShowOfferwallButton as it was.
          if (!doShow)
          {
            doShowOfferwallButton.value = offerwallOpt.isSome;
            offerwall.fns.voidFold(
              fns => {
                if (doShowOfferwallButton.value)
                {
                    // On the play screen the offerwall button position is adjusted for the play
                    // overlay.
                    var shouldAdjustOverlay = screen.screenType == ScreensEnum.Play;
                    adsPart.offerwall.setPosition(shouldAdjustOverlay);
                }
              },
              sdk => {
                // The SDK variant is switched on or off instead of being positioned.
                sdk.setEnabled(doShowOfferwallButton.value);
              }
            );


          }
        }
      }
      // Rate-us stays visible only on the level-finished screen.
      if (screen.screenType != ScreensEnum.LevelFinished) rateUs.hide();

      // With no ads instance noAds is false, so the no-ads button is allowed to show.
      var noAds = adsPart.ads.value.map(ads => ads.suicided).getOrElse(false);
      adsPart.showNoAdsButton.value = !noAds;
      settingsButton.gameObject.SetActive(screen.screenType == ScreensEnum.Start);
      menuTerrain.gameObject.SetActive(screen.useBackground);
      args.mainCamera.cullingMask = screen.useBackground ? menuCullingMask : defaultCullingMask;
      // Any screen other than Play returns loadState to MENU, which is the only state in which
      // loadLevel will start a load.
      if (screen.screenType != ScreensEnum.Play)
        loadState = LoadState.MENU;

      backButton.gameObject.SetActive(screen.backButtonEnabled);
    }

    /// <summary>
    /// Lets the world record the result, then prepares the level-finished screen with that result
    /// and a first-session flag.
    /// </summary>
    protected virtual void onLevelCompleted(LevelCompletedData data) {
      var advancedResult = selectedWorld.value.levelCompleted(selectedLevelNumber, data);
      // A first-session race needs the feature turned on, the first session, and exactly one race
      // counted since installation.
      var isFirstSessionRace = useFirstSessionExperience && gamePrefs.firstSession &&
        gamePrefs.racesSinceInstallation == 1;
      screens.levelFinished.strict.value.prepareForShowing(selectedLevelNumber, data, advancedResult, isFirstSessionRace);
    }

    /// <summary>
    /// Subclasses may supply a coins model and view; ScreensBinding receives only the model, and
    /// the base version has none.
    /// </summary>
    protected virtual Option<Tpl<GameCoinsModel, GameCoinsView.Init>> gameCoinsTpl => F.none_();

    /// <summary>
    /// Handles one screen event, checking the cases in order; the first match acts and returns
    /// true, and unknown events return false.
    /// </summary>
    protected virtual bool handleScreenEvent(ScreenEvent evt) {
      // The opt of the as-cast makes the loop body run only when evt is a change-to-screen event.
      foreach (var screenChange in (evt as ScreenEventChangeToScreen).opt()) {
        sc.goToNextScreen(screenChange.screen);
        return true;
      }

      if (evt is ScreenEventRestartClicked) {
        // Unwinds the stack to the Restart-tagged screen, then reloads the same world and level.
        sc.backToTags(restartBackToTags);
        loadSelectedLevel();
        return true;
      }

      if (evt is ScreenEventHomeClicked) {
        sc.backTo(screens.start);
        return true;
      }

      if (evt is ScreenEventCarSelectClicked) {
        sc.backTo(screens.carSelect.strict.value);
        return true;
      }

      if (evt is ScreenEventNextLevelClicked)
      {
        // Moves on within the world while levels remain; for example, in a 10-level world level 9
        // goes to 10, while level 10 takes the else branch.
        if (selectedLevelNumber.value < selectedWorld.value.binding.numberOfLevels)
          nextLevel();
        else
        {
          // True when the selected world is the last entry in args.wModels.
          var isLastWorld = args.wModels.IndexOf(selectedWorld.value) == args.wModels.Length - 1;
          // Goes to world select when external links are hidden, or when finishing all levels
          // unlocks a next world that exists; otherwise pops the current screen and shows the
          // finished-all-levels screen.
          if (!args.unlockedFeatures.showExternalLinks || (args.unlockedFeatures.unlockNextWorldAfterCompletingAllLevels && !isLastWorld))
          {
            sc.backTo(screens.worldSelect.strict);
          }
          else
          {
            sc.back();
            sc.goToNextScreen(moreGames.finishedAllLevels.strict);
            return true;
          }  
        }

        return true;
      }

      // Opens the in-app more-games screen when the module is ready; otherwise opens the build's
      // more-games URL and reports it, or logs an error when there is none.
      foreach (var o in (evt as ScreenEventMoreGamesClicked).opt()) {
        if (moreGames.isReady) {
          sc.goToNextScreen(moreGames.moreGamesScreen.strict.switchTo(
            o.fromScreen, o.gameToOpen
          ));
        } else {
          if (GeneratedBuildInfo.moreGamesUrl.isSome) {
            foreach (var url in GeneratedBuildInfo.moreGamesUrl) {
              analytics.report(new AE_XPromo_ListingOpened(o.fromScreen.analyticsScreenName(), AE_XPromo_ListingOpened.Kind.BUTTON));
              Application.OpenURL(url);
            }
          }
          else {
            Log.d.error("More games button clicked, but more games URL is None!");
          }
        }
        return true;
      }


      if (evt is ScreenEventSettingsButtonClick) {
        sc.goToNextScreen(screens.settings.strict);
        return true;
      }

      if (evt is ScreenEventAboutButtonClick) {
        sc.goToNextScreen(screens.about.strict);
        return true;
      }

      // URLs open at once when external links are allowed; otherwise the parental gate is shown,
      // with opening the URL as its success callback.
      if (evt is ScreenEventOpenUrl e) {
        if (args.unlockedFeatures.showExternalLinks) {
          Application.OpenURL(e.url);
        }
        else {
          sc.goToNextScreen(screens.parentalGate.strict.show(() => Application.OpenURL(e.url), e.callSource));
        }

        return true;
      }

      // Acts like pressing Start from the home screen: unwind to start, then go where a Start
      // click goes.
      if (evt is ScreenEventContinueClicked) {
        sc.backTo(screens.start);
        sc.goToNextScreen(onStartClickChangeScreen);
        return true;
      }

      if (evt is ScreenEventBackClicked e2) {
        sc.backSkippingTagged(e2.skipIfContainsAnyOfTheseTags);
        return true;
      }

      return false;
    }

    /// <summary>
    /// Destination after Start: world select when useWorldSelectScreen is set, otherwise car
    /// select.
    /// </summary>
    protected virtual IUsableScreen onStartClickChangeScreen => useWorldSelectScreen ? (IUsableScreen) screens.worldSelect.strict : screens.carSelect.strict.value;

    /// <summary>
    /// Does nothing for None; otherwise stops the sound in voiceOver so only one plays, and keeps
    /// the new handle. dontDestroyOnLoad makes it play in all scenes instead of only the active
    /// one.
    /// </summary>
    protected void stopAndPlaySound(Option<SoundInfo> sound, bool dontDestroyOnLoad = false) {
      foreach (var s in sound) {
        voiceOver.stop();
        voiceOver = s.play(dontDestroyOnLoad ? SoundInfo.PlayIn.allScenes : SoundInfo.PlayIn.activeScene);
      }
    }

    protected virtual IUsableScreen onWorldSelectClickChangeScreen => screens.carSelect.strict.value;

    /// <summary>
    /// Hook that lets subclasses pass a different car model to loadLevel; by default it is the
    /// selected car.
    /// </summary>
    protected virtual Option<CarsSkinModel> selectedCarBinding =>selectedCar;
    protected virtual void nextLevel() {
      selectedLevelNumber = selectedLevelNumber.next;
      loadSelectedLevel();
    }

    /// <summary>
    /// Counts a new race in gamePrefs before loading, and reports LevelStarted only when loadLevel
    /// accepts the request.
    /// </summary>
    protected virtual bool loadSelectedLevel() {
      gamePrefs.newRace();
      var success = loadLevel(selectedLevelNumber, selectedWorld.value, carPhysics, selectedCarBinding);
      if (success) analytics.report(new AE_LevelStarted(selectedLevelLabel));
      return success;
    }

    string selectedLevelLabel => selectedWorld.value.getLevelLabel(selectedLevelNumber);

    /// <summary>
    /// MENU becomes LOADING in loadLevel, LOADING becomes PLAYING in finish, and any non-Play
    /// screen sets MENU again in screenChanged.
    /// </summary>
    enum LoadState : byte {
      MENU, LOADING, PLAYING
    }

    /// <summary>
    /// Starts an asynchronous level load and returns false without doing anything unless loadState
    /// is MENU, which stops overlapping loads.
    /// </summary>
    bool loadLevel(LevelNumber level, WorldModel world, BaseCar car, Option<CarsSkinModel> maybeCarModel) {
      if (loadState != LoadState.MENU) {
        if (Log.d.isInfo()) Log.d.info("Load level called in wrong state: " + loadState);
        return false;
      }

      // Measures the time until finish runs; it is only used in the debug log.
      var sw = new Stopwatch();
      sw.Start();

      // Will be eventually set to PLAYING by handler below.
      loadState = LoadState.LOADING;
      world.levelStarted(level);

      // 2D physics gravity comes from the world binding and is set before the level's scenes load.
      UnityEngine.Physics2D.gravity = new Vector2(0f, world.binding.gravity);

      args.loading.startedLoading(true);
      var levelLabel = world.getLevelLabel(level);
      // Left holds a scene name loaded as a whole; Right holds block data whose scenes load
      // additively, and its value is later passed to afterLevelLoad.
      var levelLoadData = world.getLevelLoadData(level);

      // Runs when the loaded level fires Level.onLevelStart; it starts delayed subsystems, sets
      // PLAYING and builds the play screen.
      void finish() {
        {
          const uint margin = 1;
          const string levelLoad = "level load";

          // The number this load will have once afterLevelLoad increments levelsLoaded; for
          // example, with a threshold of 3, after two loads count is 3, so tryInit runs on the
          // third load and on every later one.
          var count = levelsLoaded + margin;

          if (count >= loadLORVARELConfigAt) {
            if (Log.d.isDebug())
              Log.d.debug($"Trying to init LORVAREL Config at {levelLoad} {count}");
            lorvarelConfig.tryInit();
          }

          if (count >= loadLORVARELAdsAt) {
            if (Log.d.isDebug())
              Log.d.debug($"Trying to init LORVAREL Ads at {levelLoad} {count}");
            adsPart.subsystem.tryInit();
          }
        }
        loadState = LoadState.PLAYING;
        afterLevelLoad(
          levelLabel, world, car,
          maybeCarModel.map(model => createCarInitData(model, args.defaultCarDriveAudio)),
          level, adsPart.bannerIsShowing, levelLoadData.rightValue
        );
        if (Log.d.isDebug()) Log.d.debug($"Level {selectedLevelNumber.value} loaded in {sw.Elapsed}");
      }

      // Unsubscribes itself before calling finish, so each loadLevel call finishes exactly once.
      void onLevelStart(Level _) {
        Level.onLevelStart -= onLevelStart;
        finish();
      }

      // Subscribed before any scene starts loading, so the start event cannot be missed.
      Level.onLevelStart += onLevelStart;

      args.loading.setProgress(0f);
      // First frame won't be faster than 16ms, there's no point pausing for 
      // 10 seconds on the same frame that we start loading.
      ASync.NextFrame(() =>
        levelLoadData.voidFold(
          name => {
            // Single-mode load replaces the open scenes; each frame the bar mirrors its progress,
            // and EveryFrame keeps running while the lambda returns true.
            var fullScene = SceneManager.LoadSceneAsync(name);
            ASync.EveryFrame(() => {
              args.loading.setProgress(fullScene.progress);
              if (fullScene.isDone) args.loading.finishedLoading();
              return !fullScene.isDone;
            });
          },
          data => {
            // Each distinct scene path is loaded additively only once; for example, four blocks
            // that share two scenes start two loads.
            var scenes = data.levelData.Select(_ => _.scenePath).Distinct()
                             .Select(path => F.t(path, SceneManager.LoadSceneAsync(scenePathToName(path), LoadSceneMode.Additive)))
                             .ToImmutableList();
            ASync.EveryFrame(() => {
              var sum = scenes.Sum(_ => _._2.progress);
              // The first half of the bar is the average progress; for example, progress of 0.8
              // and 0.4 averages 0.6, which is shown as 0.3.
              var totalProgress = sum / scenes.Count;
              args.loading.setProgress(totalProgress * 0.5f);
              if (totalProgress >= 1) {
                // Once every block scene reaches 1, the world data scene loads additively and
                // fills the second half; for example, progress 0.9 shows as 0.95.
                var mainScene = SceneManager.LoadSceneAsync(scenePathToName(data.worldDataScenePath), LoadSceneMode.Additive);
                ASync.EveryFrame(() => {
                  args.loading.setProgress(0.5f + mainScene.progress * 0.5f);
                  if (mainScene.isDone) args.loading.finishedLoading();
                  return !mainScene.isDone;
                });
                // Returning false ends the outer loop, so the world data scene is requested only
                // once.
                return false;
              }
              return true;
            });
          }
        )
      );

      return true;
    }

    /// <summary>
    /// Combines the car's binding, its current parts and the default drive audio, which may be
    /// null.
    /// </summary>
    static BaseCar.CarLevelInitData createCarInitData(CarsSkinModel model, [CanBeNull] CarAudioDataSO defaultCarDriveAudio) {
      return new BaseCar.CarLevelInitData(model.binding, model.currentCarParts.parts.value, defaultCarDriveAudio);
    }

    /// <summary>
    /// Keeps the file name after the last slash without its extension; for example,
    /// "Assets/Scenes/Track.unity" becomes "Track".
    /// </summary>
    static string scenePathToName(string path) {
      return path.Split('/').Last().ensureDoesNotEndWith(".unity");
    }

    /// <summary>
    /// Counts the load, activates the play screen, builds the level init and its completion
    /// handling, then pushes the level as the active screen.
    /// </summary>
    void afterLevelLoad(
      string label, WorldModel world, BaseCar car, Option<BaseCar.CarLevelInitData> initData,
      LevelId levelId, IRxVal<bool> moveGUIUp,
      Option<WorldModel.BlockLevelData> levelLoadData
    ) {
      levelsLoaded++;

      var screen = screens.play.strict;
      screen.gameObject.SetActive(true);
      var lvl = new PlayScreen.Init.LevelInit(
        screen, car, initData, world.binding,
        label, levelId, moveGUIUp, eventStream, levelLoadData
      );
      // If the world is no longer unlocked at the end of the race (its timed unlock ended), goes
      // back to world select, opens the unlock screen and shows a dialog; otherwise shows the
      // level-finished screen.
      lvl.finished.onComplete(data => {
        onLevelCompleted(data);
        if (!selectedWorld.value.isUnlocked && !selectedWorld.value.isUnlockedTimed) {
          sc.backTo(screens.worldSelect.strict);
          sc.goToNextScreen(screens.worldUnlock.strict);
          dialogFactory.strict.createShortInfo("Time over", "Close");
        }
        else {
          sc.goToNextScreen(screens.levelFinished.strict.value);
        }
      });

      // Forces a collection after loading and before the play screen becomes active.
      GC.Collect();
      sc.goToNextScreen(lvl);

      // The world's load callbacks run after the play screen has been pushed.
      foreach (var onLoadCallback in world.onLoadCallbacks) onLoadCallback.run();
    }

    BaseCar carPhysics => selectedWorld.value.binding.carPhysics;

    [PublicAPI] public ScreenController sc { get; private set; }
    Option<CarsSkinModel> selectedCar { get; set; }
    Subject<ScreenEvent> eventStream { get { return args.eventStream; } }
    [PublicAPI] public IRxRef<WorldModel> selectedWorld { get; }
    protected LORVARELAnalytics analytics { get { return args.analytics; } }
    protected Option<ITLPIAB> iabOpt => args.iab;
    protected LazyVal<DialogFactory> dialogFactory { get { return args.dialogFactory; } }
    /// <summary>
    /// None until initSubscriptions runs; both the back-press filter and the screen info read it.
    /// </summary>
    Option<SubscriptionBinding.Init> subscriptionOpt = None._;

    [PublicAPI] public bool useParentalGate => args.useParentalGate;
    [PublicAPI] protected bool useFirstSessionExperience => args.useFirstSessionExperience;
    TryMoreGamesLORVARELModule.Init moreGames { get; set; }

    /// <summary>
    /// Handle of the sound started last, so stopAndPlaySound can stop it; it starts empty.
    /// </summary>
    SoundInfo.AudioOperations voiceOver = SoundInfo.AudioOperations.empty;
    public ScreensBinding.Init screens { get; private set; }

    RateUs rateUs => args.rateUs;
    RectTransform additionalButtonsPanel => args.additionalButtonsPanel;
    DataForGameType gameData => args.gameData;
    ImmutableArray<WorldModel> wModels => args.wModels;
    [PublicAPI] protected global::Code.GamePrefs gamePrefs => args.gamePrefs;
    protected AdsInitPart adsPart => args.adsPart;
    /// <summary>
    /// Updated on every screen change to whether the active screen is an IStartScreen.
    /// </summary>
    readonly IRxRef<bool> isStartScreen = RxRef.a(false);
    /// <summary>
    /// Set in screenChanged on screens without a banner, and read by the start screen cross-promo
    /// rule.
    /// </summary>
    readonly IRxRef<bool> doShowOfferwallButton = RxRef.a(false);
    Ferr2DT_PathTerrain menuTerrain => args.menuTerrain;

    LoadState loadState = LoadState.MENU;
    /// <summary>
    /// Whether the last banner request succeeded; used so a banner is not requested again unless
    /// alwaysRefreshBanner is set.
    /// </summary>
    readonly IRxRef<bool> isBannerShowing = RxRef.a(false);


    IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig => args.lorvarelConfig;
    readonly uint loadLORVARELConfigAt;
    readonly uint loadLORVARELAdsAt;
    /// <summary>
    /// Incremented in afterLevelLoad and compared with the init thresholds in finish.
    /// </summary>
    uint levelsLoaded;

    /// <summary>
    /// Owns the subscriptions that are not bound to a game object.
    /// </summary>
    protected readonly IDisposableTracker tracker = new DisposableTracker();

    protected LevelNumber selectedLevelNumber;

    protected RectTransform settingsButton;
    protected RectTransform backButton;

    readonly bool useWorldSelectScreen;

    /// <summary>
    /// Clones the prefab under the parent and makes its click open the mini-games screen, building
    /// that screen on the first click; returns the button and the subscription.
    /// </summary>
    Tpl<A, ISubscription> createMiniGamesBtn<A>(
      A prefab, Transform parent, MiniGamesInitData miniGames, Fn<A, UIClickForwarder> extractClick
    ) where A : MonoBehaviour {
      var btn = prefab.clone(parent: parent);
      var subscription = extractClick(btn).onClick.subscribe(btn.gameObject, _ => sc.goToNextScreen(miniGames.init.strict));
      return F.t(btn, subscription);
    }
    #region Subscriptions
    /// <summary>
    /// Creates the subscription prompt, needing screens, sc and moreGames from init, and keeps its
    /// visibility and display state in step with the active screen and loading.
    /// </summary>
    public SubscriptionBinding.Init initSubscriptions(IRxVal<bool> subscriptionActive, IRxVal<bool> contactingServer) {
      var subscription = new SubscriptionBinding.Init(
        screens.subscriptionPrefab.clone(parent: additionalButtonsPanel), new Subscribers(args.lorvarelXPromoConfig, subscriptionActive,
        contactingServer), args.gameConfigCommon.subscriptionData, new Subscriptions(), analytics
      );

      // The more-games screen's top bar is visible while a subscription is active.
      moreGames.moreGamesScreen.onComplete(
        screen => subscriptionActive.subscribe(screen.topBar, screen.topBar.SetActive)
      );

      // Hidden on the parental gate and during loading; otherwise shown as the top bar on
      // MoreGames, minimal on Start and closed elsewhere.
      sc.active.zip(args.loading.isActive, F.t)
        .subscribe(subscription.tracker, t => {
          var (screen, loading) = t;
          if (screen.screenType == ScreensEnum.ParentalGate || loading)
            subscription.isActive.value = false;
          else {
            subscription.isActive.value = true;
            var type =
              screen.screenType == ScreensEnum.MoreGames
              ? SubscriptionBinding.DisplayState.TopBarVisible
              : screen.screenType == ScreensEnum.Start
                ? SubscriptionBinding.DisplayState.Minimal
                : SubscriptionBinding.DisplayState.Closed;
            subscription.setDisplayState(type);
          }
        });

      // A grown-up authorizes the subscription offer by passing the parental gate.
      subscription.authorizeClicked.subscribe(subscription.tracker, _ =>
        sc.goToNextScreen(screens.parentalGate.strict.show(subscription.authorize, "subscription")));
      // Each plan button shows its plan's period and store price; a tap asks billing for that plan.
      foreach (var iab in iabOpt) iab.billingSupported.onComplete(supported => {
        foreach (var s in supported)
        foreach (var (button, plan) in new[] { subscription.subButton1, subscription.subButton2, subscription.subButton3 }
          .Zip(gameData.gameIAPs.subscriptionPlans.plans)) {
          button.setPeriod(plan.billingPeriod);
          s.getState(plan).storePrice.onComplete(price => button.setPriceText(price.price));
          button.clickForwarder.onClick.subscribe(subscription.tracker, _ =>
            PurchasesInitPart.purchaseItem(sc, useParentalGate, analytics, s, plan, screens, dialogFactory));
        }
      });
      // Stored so the back-press filter and the screen info can see the prompt.
      subscriptionOpt = subscription.some();
      return subscription;
    }
    #endregion

  }
}
