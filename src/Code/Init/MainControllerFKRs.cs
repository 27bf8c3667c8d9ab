/*
 * Builds the start-up sequence for the FKRs game: it sets up local notification handling, the
 * reactive game state, the coin view and whether the lottery button may show, then passes three
 * factories to the shared init for ads, screens and purchases. Each later factory takes the part
 * built before it, so the screens factory gets the ads part and the purchases factory gets the
 * screens part. State made up front is captured by these factories and shared across parts,
 * including gameState, gameCoinsView, the notification instance and the buy-coins-screen promise.
 * Reminders are rescheduled or cancelled whenever the notification setting changes.
 */
#pragma warning disable 4014

using System;
using System.Collections;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Configuration;
using Assets.Code.Currency;
using Assets.Code.Daily;
using Assets.Code.GameType;
using Assets.Code.Init.LocalNotification;
using Assets.Code.Models;
using Assets.Code.Screens.Lottery;
using Code.Screens.Forwarded;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.LocalNotifications;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using Assets.Code.GamePlugins;
using static Assets.Code.Init.LocalNotification.LocalNotificationScheduler;

namespace Assets.Code.Init {
  public class MainControllerFKRs : MainController<AdsInitPartFKRs, ScreensInitPartFKR, PurchasesInitPartFKRs> {
    public static IEnumerator init(
      MainControllerInitArgs args, FKRsGameConfig gameConfig, DataForGameTypeFKR gameData
    ) {
      var notifications = LocalNotifications.createInstance();
      // Every received notification is logged, but only one whose userData marks it as a local
      // notification sends an opened event to analytics. The subscription lasts as long as the
      // tracker.
      notifications.receivedNotifications.subscribe(
        args.commonArgs.tracker,
        notification => {
          if (Log.d.isDebug()) Log.d.debug($"Notification received: {notification.asString()}");
          if (LocalNotificationScheduler.checkUserDataIsLocalNotification(notification.userData)) {
            args.analytics.report(
              new AE_LocalNotificationOpened(
                new LocalNotificationId(notification.id), DateTime.Now, notification.userData
              )
            );
          }
        }
      );

      // Rewarded-ad availability reads false until the ads future completes.
      var gameState = new FKRsStateModel(
        args.ads.future.map((LORVARELAds ads) => ads.rewardedAdAvailable).toRxVal(false),
        args.analytics
      );

      // When there is no IAP instance this stays a constant false; otherwise it is true only when
      // the nested optional holds a value.
      var _billingSupported =
        args.iab.fold(RxVal.cached(false), (ITLPIAB a) => a.billingSupported.toRxVal().map(opt => opt.flatten().isSome));
      // The promise is handed to ScreensInitPartFKR below, and until it is completed this value
      // reads false.
      var _inBuyCoinsScreen = Future<IRxVal<bool>>.async(out var inBuyCoinsScreenPromise).toRxVal(false);
      // The button may show only when all three conditions hold. For example, with billing
      // supported and canBuyCoins true, the button shows, and entering the buy-coins screen flips
      // inBuyCoinsScreen to true and hides it.
      var canShowLotteryButton = RxValOps.zip(
        _billingSupported, _inBuyCoinsScreen, args.unlockedFeatures.canBuyCoins,
        (billingSupported, inBuyCoinsScreen, canBuyCoins) => billingSupported && !inBuyCoinsScreen && canBuyCoins
      );
      var gameCoinsView = new GameCoinsView.Init(
        gameData.currencyModule.gameCoinsView.clone(parent: args.additionalButtonsPanel),
        gameState.gameCoins.rx,
        canShowLotteryButton
      );

      var dailyRewardsModel = gameState.dailyRewardsModel;
      var dailyRewards =
        gameData.currencyModule.dailyRewards.clone(parent: args.screens.transform);

      var lotteryScreenPrefab = gameData.currencyModule.lotteryScreenPrefab;

      var wModels = args.commonArgs.modelsInitPart.wModels;

      // The unlock runs before the settings subscription, so needNotification below sees the
      // updated worlds.
      if (args.unlockedFeatures.weeklyWorldUnlock) {
        WorldUnlocker.unlockWorldIfNeeded(wModels);
      }

      Settings.localNotificationsEnabled.subscribe(
        args.commonArgs.tracker,
        on => {
          // Turning the setting on first cancels both reminder kinds, then schedules them again.
          // Turning it off cancels every pending notification.
          if (on) {
            notifications.cancelNotification(DAILY_REWARD);
            notifications.cancelNotification(WORLD_UNLOCK);
            if (args.unlockedFeatures.weeklyWorldUnlock) {
              // Schedules one notification for each world whose option holds an unlock time.
              foreach (var unlockTimeOpt in WorldUnlocker.needNotification(wModels)) {
                unlockTimeOpt.ua(
                  (unlockTime, unlockWorld) => {
                    scheduleUnlockWorldNotification(
                      notifications, unlockTime, unlockWorld.binding.notificationTexts, Log.@default, args.analytics
                    );
                  }
                );
              }
            }

            scheduleDailyRewardNotification(
              notifications, dailyRewardsModel.nextRewardAvailableAt, dailyRewards.notificationTexts, Log.@default,
              args.analytics
            );
          }
          else notifications.cancelAll();
        }
      );

      var coinIAPs = gameData.currencyModule.buyCoins;

      // The lambda checks the cars each time it is called, so it always reflects the current
      // unlock state.
      var carUnlocksController = new CarUnlocksController(
        gameConfig.carSelectCfg.newCarUnlockingModel,
        () => args.commonArgs.modelsInitPart.allCars.models.Any(car => !car.isUnlocked.value), notifications,
        args.analytics);

      return init(
        args.commonArgs,
        () => new AdsInitPartFKRs(
          new AdsInitPartArgs(
            args.offerwall, args.ads, args.analytics, args.gameConfigCommon, args.ggPromotion
          ),
          args.commonArgs.modelsInitPart.wModels,
          gameConfig
        ),
        (selectedWorld, ads) => {
          var screensPartArgs = new ScreensInitPartArgs(
            args,
            gameData,
            selectedWorld,
            ads,
            gameConfig,
            carUnlocksController.some(),
            true, true,
            args.commonArgs.mainCamera,
            args.commonArgs.modelsInitPart.allCars
          );
          // The button is created only on first access, and that creation is logged under this
          // name.
          var lotteryButtonInit = F.loggedLazy(
            "BuyBoxButton",
            () => new BuyBoxButton.Init(
              gameData.currencyModule.lotteryButton.clone(parent: args.additionalButtonsPanel),
              gameState.gameCoins.rx,
              gameConfig.coins.lottery.boxPrice, gameState.gameFreeBoxes.rxBoxes
            )
          );
          return new ScreensInitPartFKR(
            screensPartArgs,
            gameData,
            gameConfig,
            gameState,
            gameCoinsView,
            lotteryScreenPrefab,
            dailyRewards,
            inBuyCoinsScreenPromise,
            args.noAdsDisabled,
            lotteryButtonInit,
            ads.ads
          );
        },
        screensPart => new PurchasesInitPartFKRs(
          new PurchasesInitPartArgs(args, gameData.gameIAPs, screensPart), gameConfig,
          gameState.gameCoins, gameCoinsView,
          screensPart.buyCoinsScreen,
          coinIAPs
        )
      );
    }
  }
}
