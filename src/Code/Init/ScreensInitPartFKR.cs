/*
 * Adds the game's extra screens to the shared screen setup and runs their navigation, coin checks
 * and voice-over. The public constructor wraps each screen in a logged lazy value: the prize box
 * draw, the coin shop, the box purchase screen, daily rewards and, only when both the
 * customization config and its data exist, a car customization screen. The private constructor
 * registers these with the base class. After base.init, handleScreenEvent turns a box click into
 * either a draw or a not-enough-coins dialog, and screenChanged toggles the coin counter, buy box
 * button and back button and plays voice-over. inBuyScreenPromise is completed only inside init,
 * so anything waiting on it gets its value only after init runs.
 */
using System;
using System.Linq;
using System.Collections.Immutable;
using Assets.Code.Currency;
using Assets.Code.Daily;
using Assets.Code.GameType;
using Assets.Code.Screens;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.Lottery;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Utilities;
using Assets.Code.Screens.CarCustomization;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Components.DebugConsole;

namespace Assets.Code.Init {
  public class ScreensInitPartFKR : ScreensInitPart {
    readonly DataForGameTypeFKR gameData;
    readonly GameCoinsView.Init gameCoinsView;
    /// <summary>
    /// On every screen change, screenChanged stores here, under lotteryButton, the action that sets
    /// the button's visibility for that screen.
    /// </summary>
    readonly SingletonActionRegistry<BuyBoxButton.Init> buyBoxButtonRegistry = new SingletonActionRegistry<BuyBoxButton.Init>();

    readonly LazyVal<LotteryScreen.Init> lotteryScreen;
    /// <summary>
    /// This holds the same lazy button passed in as buyBoxButton. Its click opens the box purchase
    /// screen, not the draw itself.
    /// </summary>
    readonly LazyVal<BuyBoxButton.Init> lotteryButton;

    readonly FKRsGameConfig gameConfig;
    readonly FKRsStateModel gameModel;

    public readonly LazyVal<BuyCoinsScreen.Init> buyCoinsScreen;

    readonly LazyVal<BuyBoxScreen.Init> buyBoxScreen;

    /// <summary>
    /// init completes this with a value that is true while the active screen is BuyCoins.
    /// </summary>
    readonly Promise<IRxVal<bool>> inBuyScreenPromise;

    readonly ImmutableArray<ScreensEnum> screensToShowBuyBoxButton;

    GameCoinsModel gameCoins => gameModel.gameCoins;
    GameFreeBoxesModel gameFreeBoxesModel => gameModel.gameFreeBoxes;

    DailyRewardsModel dailyRewardsModel => gameModel.dailyRewardsModel;

    readonly LazyVal<DailyRewards.Init> dailyRewards;
    /// <summary>
    /// This is None when the config has no car customization or when the game data has no
    /// customization data.
    /// </summary>
    public readonly Option<LazyVal<CarCustomizationScreen.Init>> customizationScreenOpt;

    /// <summary>
    /// Every screen below is a logged lazy value, so its prefab is cloned only on the first read
    /// through strict. Building DailyRewards reads buyBoxButton.strict, which also forces the
    /// button.
    /// </summary>
    public ScreensInitPartFKR(
      ScreensInitPartArgs baseArgs,
      DataForGameTypeFKR gameData, FKRsGameConfig gameConfig, FKRsStateModel gameModel, GameCoinsView.Init gameCoinsView,
      TagPrefab<LotteryScreen> lotteryScreen, DailyRewards dailyRewards, Promise<IRxVal<bool>> inBuyScreenPromise,
      Future<Unit> noAdsDisabled, LazyVal<BuyBoxButton.Init> buyBoxButton, Future<LORVARELAds> ads
    ) : this(
        baseArgs, gameData, gameConfig, gameModel, gameCoinsView, F.loggedLazy("LotteryScreen", () =>
          new LotteryScreen.Init(
            ComponentExts.clone(lotteryScreen.prefab), gameModel.gameCoins, gameCoinsView, gameConfig.coins.lottery,
            gameModel.gameFreeBoxes, baseArgs.eventStream, baseArgs.selectedWorld, baseArgs.carMaterialFactory
          )
        ), F.loggedLazy("BuyCoinsScreen", () => new BuyCoinsScreen.Init(
            ComponentExts.clone(gameData.currencyModule.buyCoinsScreen), baseArgs.coinCollectSound, baseArgs.eventStream, noAdsDisabled
        )), F.loggedLazy("BuyBoxScreen", () => new BuyBoxScreen.Init(
          ComponentExts.clone(gameData.currencyModule.buyBoxScreen), gameConfig.coins.lottery.boxPrice, baseArgs.eventStream
        )),
        F.loggedLazy("DailyRewards", () => new DailyRewards.Init(
          dailyRewards, gameModel, gameCoinsView, buyBoxButton.strict, baseArgs.coinCollectSound, baseArgs.eventStream,
          gameData.voiceOver.flatMap(sm => sm.getBackForMoreCoinsSound)
        )), 
        gameConfig.carCustomization.flatMap(cfg => {
          // With config but no data, the error is logged and the map below yields None, so
          // customization is left out and car clicks select the car directly.
          if (gameData.customizationData.isNone) Log.d.error($"Config for enabled customization fetched, but {nameof(gameData.customizationData)} is none!");
          return gameData.customizationData.map(customizationData => 
              F.loggedLazy("CarCustomizationScreen", () =>
              new CarCustomizationScreen.Init(
                ComponentExts.clone(customizationData.customizationPrefabs.screenPrefab.prefab), ads, cfg,
                baseArgs.analytics, baseArgs.carMaterialFactory
              )
            )
          );
        }), inBuyScreenPromise, buyBoxButton
    ) {
    }

    /// <summary>
    /// The base receives the four fixed screens, plus the customization screen only when it is
    /// present, all upcast to IScreen.
    /// </summary>
    ScreensInitPartFKR(
      ScreensInitPartArgs baseArgs,
      DataForGameTypeFKR gameData, FKRsGameConfig gameConfig, FKRsStateModel gameModel, GameCoinsView.Init gameCoinsView,
      LazyVal<LotteryScreen.Init> lotteryScreen, LazyVal<BuyCoinsScreen.Init> buyCoinsScreen,
      LazyVal<BuyBoxScreen.Init> buyBoxScreen, LazyVal<DailyRewards.Init> dailyRewards,
      Option<LazyVal<CarCustomizationScreen.Init>> customizationScreenOpt, Promise<IRxVal<bool>> inBuyScreenPromise, LazyVal<BuyBoxButton.Init> buyBoxButton
    ) : base(
      baseArgs, new[] {
          lotteryScreen.upcast<LotteryScreen.Init, IScreen>(), buyCoinsScreen.upcast<BuyCoinsScreen.Init, IScreen>(),
          buyBoxScreen.upcast<BuyBoxScreen.Init, IScreen>(), dailyRewards.upcast<DailyRewards.Init, IScreen>(),
        }.Concat(customizationScreenOpt.map(a => a.upcast<CarCustomizationScreen.Init, IScreen>()))
    ) {
      this.gameData = gameData;
      this.gameCoinsView = gameCoinsView;
      this.lotteryScreen = lotteryScreen;
      this.buyCoinsScreen = buyCoinsScreen;
      this.buyBoxScreen = buyBoxScreen;
      this.inBuyScreenPromise = inBuyScreenPromise;
      this.gameConfig = gameConfig;
      this.gameModel = gameModel;
      this.dailyRewards = dailyRewards;
      this.customizationScreenOpt = customizationScreenOpt;
      this.lotteryButton = buyBoxButton;
      screensToShowBuyBoxButton = gameConfig.coins.screensToShowBuyBox;
    }

    public override void init(
      UnityEngine.Camera canvasCamera, com.beltelor.LORVARELGame.Components.MouseCursor.ControllerMouseCursor.Init controllerMouseCursor,
      IRxRef<bool> cmcInScreens, com.beltelor.LORVARELGame.DataCollectionAllowedByLaw dataCollectionAllowedByLaw, Promise<Fn<CurrentScreenInfo>> screenDataP, 
      ITiming timing, IRxVal<bool> subscribedToValsaViaKids
    ) {
      // This runs first, so the base setup is in place before the code below reads sc, screens and
      // the other base members.
      base.init(
        canvasCamera, controllerMouseCursor, cmcInScreens, dataCollectionAllowedByLaw, screenDataP, timing, subscribedToValsaViaKids);
      inBuyScreenPromise.complete(sc.active.map(s => s.screenType == ScreensEnum.BuyCoins));
      // The handler runs on every console show and registers the daily rewards commands through a
      // registrar named "DailyRewards".
      DConsole.instance.onShow += dc => {
        DConsoleRegistrar registrar = dc.registrarFor("DailyRewards");
        dailyRewardsModel.registerDConsole(registrar, dailyRewards, sc);
      };

      // A click while the Lottery screen is active does nothing. Otherwise the click reports
      // analytics and hides the settings button and this button. It then opens the box purchase
      // screen, animated from the button's transform, and tells it whether a free box is
      // available.
      lotteryButton.onComplete(btn => {
        btn.uiClick.subscribe(btn.tracker, _ => {
          if (sc.active.value.screenType == ScreensEnum.Lottery) return;
          analytics.report(new AE_UIButtonClick("Lottery button clicked", selectedWorld.value.name));
          settingsButton.gameObject.SetActive(false);
          btn.isActive.value = false;
          sc.goToNextScreen(buyBoxScreen.strict);
          buyBoxScreen.strict.showAnimated(btn.transform, gameFreeBoxesModel.isFreeBoxAvailable);
        });
      });

      // Without a customization screen every clicked car is selected at once. With one, the car
      // goes to customization only when its fit part data is customizable and the selected world
      // has background data; otherwise it is selected directly.
      screens.carSelect.onComplete(screen => {
        screen
          .flatMap(a => a.carClick)
          .subscribe(tracker, car => {
              customizationScreenOpt.voidFold(() => selectACar(car), customizationScreen => {
                CarSprites spritesPrefab = car.binding.sprites;
                FitPartsData fitPartData = car.getFitPartData(spritesPrefab, customizationScreen.strict.cfg.partUnlocksForAllCarsCfg);
                if (fitPartData.isCustomizable) {
                  Option<WorldBinding.CustomizationBackgroundData> customizationBackgroundDataOpt = args.selectedWorld.value.binding.customizationBackgroundData.value;
                  customizationBackgroundDataOpt.voidFold(
                    () => {
                    Log.d.error("Customization background data was none, skipping customization screen!");
                    selectACar(car);
                  }, bgData => {
                    var customization =
                      new CarCustomizationScreen.Init.RefreshInit(
                        customizationScreen.strict, car, car.currentCarParts.parts.value,
                        spritesPrefab, fitPartData, args.unlockedFeatures.unlockedAllWorldsAndCars, bgData
                      );
                    // When customization ends, the car keeps the chosen parts. goToPlay selects
                    // the car; otherwise navigation returns to car select. The refresh init is
                    // disposed only after that navigation.
                    customization.selectionCompleted.onComplete(result => {
                      car.updateCar(result.parts);
                      if(result.goToPlay)
                        selectACar(car);
                      else
                        sc.backTo(screens.carSelect.strict.value);
                      customization.Dispose();
                    });
                    // The completion handler is attached before the screen is shown, so a result
                    // cannot arrive unhandled.
                    sc.goToNextScreen(customization);
                  });
                }
                else {
                  selectACar(car);
                }
              });
            }
          );
      });

      // voiceOver is an Option, so this loop body runs once or not at all; without voice-over none
      // of these sound subscriptions exist.
      foreach (SoundModule sounds in gameData.voiceOver) {
        screens.levelFinished.onComplete(screenRx => {
          // One sequence per level-finished stream is shared by the box-shown and box-opened
          // sounds, so they are played through the same sequence.
          var sequence = new SoundSequence();
          // Only screens of type LevelFinishedScreenWithCoins are kept; other level-finished
          // screens get no box sounds.
          screenRx.collect(s => F.opt(s as LevelFinishedScreenWithCoins.Init)).subscribe(tracker, screen => {
            screen.onBoxShown.subscribe(screen.gameObject, _ => {
              foreach (var boxShownSound in sounds.boxShownSound) sequence.play(boxShownSound);
            });
            // The first fold case plays wonCarSound and the second plays wonCoinsSound; an empty
            // sound option plays nothing.
            screen.onBoxOpened.subscribe(screen.gameObject, a => {
              foreach (var boxSound in a.fold(
                _ => sounds.wonCarSound,
                _ => sounds.wonCoinsSound
              )) sequence.play(boxSound);
            });
          });
        });
        screens.levelSelect.onComplete(screenRx => {
          screenRx
            .flatMap(a => a.levelStart)
            .subscribe(tracker, _ => stopAndPlaySound(sounds.levelSelectedSound, true));
        });
      }
    }

    /// <summary>
    /// The base class handles the event first; this class acts only when the base returns false.
    /// </summary>
    protected override bool handleScreenEvent(ScreenEvent evt) {
      if (base.handleScreenEvent(evt))
        return true;
      if (evt is ScreenEventBuyBoxClicked) {
        // The check uses >=, so with a box price of 100, exactly 100 coins starts the draw. With
        // 99 coins and no free box, the event is rewritten below.
        if (gameCoins.coins >= gameConfig.coins.lottery.boxPrice || gameFreeBoxesModel.isFreeBoxAvailable) {
          LotteryScreen.Init lotteryInit = lotteryScreen.strict;
          sc.goToNextScreen(lotteryInit);
          lotteryInit.play();
          return true;
        }

        // The event is replaced so the block below treats it like a direct need-more-coins event.
        evt = ScreenEventNeedMoreCoins.instance;
      }

      if (evt is ScreenEventNeedMoreCoins) {
        // The offer to buy coins appears only when IAB exists and its billing value flattens to
        // Some. Confirming the offer opens the coin shop. Otherwise only the information dialog is
        // shown.
        if (iabOpt.fold(false, a => a.billingSupported.value.flatten().isSome))
          BuyBoxScreen.notEnoughCoinsDialog(dialogFactory.strict).onComplete(result => {
            if (result)
              sc.goToNextScreen(buyCoinsScreen.strict);
          });
        else {
          //clicked the box, but didn't have enough money
          BuyBoxScreen.notEnoughCoinsInfo(dialogFactory.strict);
        }

        // The event counts as handled whichever dialog was shown.
        return true;
      }

      return false;
    }

    protected override void screenChanged(IUsableScreen screen) {
      base.screenChanged(screen);

      // The coin counter is visible on exactly these seven screen types and hidden on all others.
      gameCoinsView.setActive(
        screen.screenType == ScreensEnum.Lottery ||
        screen.screenType == ScreensEnum.BuyCoins ||
        screen.screenType == ScreensEnum.BuyBox ||
        screen.screenType == ScreensEnum.CarUnlock ||
        screen.screenType == ScreensEnum.CarSelect ||
        screen.screenType == ScreensEnum.WorldUnlock ||
        screen.screenType == ScreensEnum.CarCustomization
      );
      foreach (SoundModule sounds in gameData.voiceOver) {
        switch (screen.screenType) {
          case ScreensEnum.Start:
            // The start screen sound plays after startSoundDelay instead of on the change itself.
            ASync.WithDelay(sounds.startSoundDelay, () =>
              stopAndPlaySound(sounds.startScreenSound, true)
            );
            break;
          case ScreensEnum.CarSelect:
            stopAndPlaySound(sounds.carScreenSound, false);
            break;
          case ScreensEnum.LevelSelect:
            stopAndPlaySound(sounds.levelScreenSound, false);
            break;
          default:
            break;
        }
      }
      // This is true when at least one car outside the default cars of the selected world is still
      // not unlocked.
      bool anyNonDefaultCarLocked = selectedWorld.value.carsSkinModelsWithoutDefaultCars.Any(c => !c.isUnlocked.value);
      // For example, on a listed screen where every non-default car is unlocked, the button stays
      // hidden.
      bool showBuyBoxButton = screen.isScreenNameInList(this.screensToShowBuyBoxButton) && anyNonDefaultCarLocked;
      // The visibility is computed now but applied to the button through the registry entry for
      // lotteryButton.
      buyBoxButtonRegistry[lotteryButton] = btn => btn.isActive.value = showBuyBoxButton;
      // The back button follows the flag of each screen.
      backButton.gameObject.SetActive(screen.backButtonEnabled);
    }

    /// <summary>
    /// Daily rewards are skipped during the first session, but only when the first session
    /// experience is in use.
    /// </summary>
    bool disableDailyRewards => useFirstSessionExperience && gamePrefs.firstSession;

    protected override IUsableScreen onStartClickChangeScreen {
      get {
        // If no reward is available, or rewards are suppressed, the Start click goes to the base
        // target. Otherwise the daily rewards screen decides the next screen from that base
        // target.
        if (!dailyRewardsModel.isDailyRewardAvailable || disableDailyRewards) return base.onStartClickChangeScreen;
        IUsableScreen screen = dailyRewards.strict.updateForChangeScreen(base.onStartClickChangeScreen);
        return screen;
      }
    }

    /// <summary>
    /// This is always Some, so the base class always gets this game's coins model and coin view.
    /// </summary>
    protected override Option<Tpl<GameCoinsModel, GameCoinsView.Init>> gameCoinsTpl =>
        F.t(gameCoins, gameCoinsView).some();
  }
}
