/*
 * Runs the car-unlock panel. It picks which locked car is on offer, stores that choice in the id
 * ref it is given, and wires the panel's buttons, timer, price and ad state. At construction, a
 * still-locked promoted car takes priority. Otherwise the stored id is looked up, and if that
 * fails a random locked car is chosen. When the current car becomes unlocked, another random
 * locked car replaces it. Coin and unlock-all clicks are exposed as observables for the caller.
 * Unlock clicks and rewarded ads are handled here, and every subscription is tracked and released
 * by Dispose.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Cars;
using Assets.Code.Cars.Customizable;
using Assets.Code.Init;
using Assets.Code.Models;
using Assets.Code.Screens.Dialog;
using Code.Screens.Forwarded;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using UnityEngine;
using com.beltelor.LORVARELGame.AdNetworks;

namespace Assets.Code.Screens.Forwarded {
  public class WorldCarUnlocksController : IDisposable {
    /// <summary>
    /// Holds every subscription and the binding, so Dispose releases them all together.
    /// </summary>
    readonly DisposableTracker tracker = new DisposableTracker();

    public readonly CarUnlockBinding.Init carUnlockBinding;

    public readonly CarUnlocksController controller;
    public readonly IObservable<Unit> unlockCarWithCoins;
    public readonly IObservable<Unit> unlockAllContent;
    public Option<CarsSkinModel> currentUnlockableCar => currentUnlockableCarRx.value;

    public IRxVal<bool> isUnlockAnimating => _isUnlockAnimating;

    readonly IRxRef<Option<CarsSkinModel>> currentUnlockableCarRx;
    /// <summary>
    /// Set while the unlock animation plays, so repeated clicks cannot start a second unlock.
    /// </summary>
    readonly IRxRef<bool> _isUnlockAnimating = RxRef.a(false);

    public WorldCarUnlocksController(
      // Availiable model of unlockable cars
      ImmutableArray<CarsSkinModel> unlockableCars,
      // Current car to unlock
      IRxRef<Option<string>> carToUnlockUniqueId,
      // UI link to buttons, cars and information
      CarUnlockBinding carUnlockContainer,
      Future<LORVARELAds> adsF,
      // Analytics data
      string analyticsScreenName,
      Act<CarsSkinModel> onNewCarUnlocked,
      LORVARELAnalytics analytics,
      // Controller
      CarUnlocksController controller,
      Option<CarSelectScreen.GreedyGameCarSelectData> ggPromotionData,
      IRxVal<bool> inAppPurchasesEnabled,
      CarMaterialFactory carMaterialFactory
    ) {
      this.controller = controller;

      // Set new unlockable car or load from save
      tryGeneratePromotionUnlockableCar(unlockableCars, ggPromotionData)
        .each(car => carToUnlockUniqueId.value = car.binding.uniqueIdentifier.some());

      // By this point the id ref already holds the promoted car if one applied. A stored id that
      // matches no car in unlockableCars falls back to a random locked car.
      currentUnlockableCarRx = RxRef.a(
        carToUnlockUniqueId
          .value.flatMap(carUniqueId => unlockableCars.find(model => model.binding.uniqueIdentifier == carUniqueId))
          .fold(() => tryGenerateNewUnlockableCar(unlockableCars), carSkinModel => carSkinModel.some())
      );

      // Each change to the current car, including None, is written back to the id ref, so None
      // clears the stored id.
      currentUnlockableCarRx.subscribe(tracker, carSkinModelOpt => {
        carToUnlockUniqueId.value = carSkinModelOpt.map(carSkinModel => carSkinModel.binding.uniqueIdentifier);
      });

      // Follows the current car's isUnlocked. When it turns true, a new random locked car is
      // offered. If none is left, the controller is asked to check availability.
      currentUnlockableCarRx.optFlatMap(model => model.isUnlocked).subscribe(tracker, opt => {
        foreach (var isUnlocked in opt) {
          if (isUnlocked) {
            var carModelOpt = tryGenerateNewUnlockableCar(unlockableCars);
            currentUnlockableCarRx.value = carModelOpt;
            if (carModelOpt.isNone)
              controller.checkIfThereAreCarsAvailable();
          }
        }
      });

      // The availability timer maps to None while no car is on offer. Ad availability is true only
      // once the ads future has completed and reports a rewarded ad available. The price is
      // computed from the time.
      carUnlockBinding = new CarUnlockBinding.Init(
        carUnlockContainer,
        currentUnlockableCarRx,
        controller.carAvailableAt
        .map(availableAt => currentUnlockableCar.isSome.opt(availableAt)),
        adsF.toRxVal().optFlatMap(ads => ads.rewardedAdAvailable).map(incentiveAvailable => incentiveAvailable.isSome && incentiveAvailable.get),
        time => controller.config.carUnlockPrice(time),
        ggPromotionData,
        carMaterialFactory
      );

      tracker.track(carUnlockBinding);

      // Actions
      unlockCarWithCoins = carUnlockBinding.buyWithCoins.onClick;
      // The unlock-all button is shown only while in-app purchases are enabled.
      inAppPurchasesEnabled.subscribe(tracker, carUnlockBinding.unlockAll.gameObject.SetActive);
      unlockAllContent = carUnlockBinding.unlockAll.onClick;

      carUnlockBinding.unlockClicked.subscribe(tracker, _ => {
        if (isUnlockAnimating.value) return;

        // The flag is set by a callback prepended to the animation sequence and cleared in the
        // callback appended after the unlock. playAppear is appended after that callback.
        var unlockingSeq =
        carUnlockBinding
        .backing.playUnlockAnimation()
        .PrependCallback(() => _isUnlockAnimating.value = true)
        .AppendCallback(() => {
          foreach (var car in currentUnlockableCar) {
            car.unlockPermanently();
            controller.carUnlocked();
            onNewCarUnlocked(car);
            _isUnlockAnimating.value = false;
          }
        });

        unlockingSeq.Append(carUnlockBinding.backing.playAppear());
      });

      // Does nothing until the ads future has completed and showRewarded gives a result. When the
      // watch result arrives, a watched video zeroes the timer. The analytics event is reported
      // either way, reading the remaining time and price after any reset.
      carUnlockBinding.watchVideo.onClick.subscribe(tracker, _ => {
        foreach (var ad in adsF.value) {
          foreach (var rewardedAdResult in ad.showRewarded(analyticsScreenName)) {
            rewardedAdResult.videoWatched.onComplete(watched => {
              foreach (var carSkinModel in currentUnlockableCar) {

                if (watched) {
                  controller.setTimerToZero();
                }

                analytics.report(new AE_CarUnlockedByUser(watched, controller.remainingUnlockTime, controller.currentPrice, AE_UnlockedByUser.Method.RewardedAd, carSkinModel.binding.uniqueIdentifier));
              }
            });
          }
        }
      });
    }

    // Searches the promoted car by id among locked cars in model.
    static Option<CarsSkinModel> tryGeneratePromotionUnlockableCar(ImmutableArray<CarsSkinModel> carsList, Option<CarSelectScreen.GreedyGameCarSelectData> ggPromotionData) {
      // Returns None when there is no promotion data or no locked car has the promoted id.
      return
        ggPromotionData
          .map(a => a.promotion.promoCar.uniqueIdentifier)
          .SelectMany(
            id => carsList.find(model => !model.isUnlocked.value && model.binding.uniqueIdentifier == id),
            (id ,car) => car
        );   
    }
    
    /// <summary>
    /// Picks at random among the cars that are still locked at call time.
    /// </summary>
    static Option<CarsSkinModel> tryGenerateNewUnlockableCar(ImmutableArray<CarsSkinModel> carsList) =>
      carsList.Where(model => !model.isUnlocked.value).ToArray().random();

    /// <summary>
    /// Requires all three conditions. For example, 0 ms remaining, 0 unlocked cars and a car on
    /// offer gives true, but an unlock count of 1 gives false.
    /// </summary>
    public bool shouldForceUnlock() => 
      controller.remainingUnlockTime.millis <= 0 
      && controller.unlockedCarTimes.value == 0 
      && currentUnlockableCar.isSome;

    public void Dispose() => tracker.Dispose();
  }
}
