/*
 * Adds coin spending and coin-pack purchases on top of the shared purchase setup. init wires the
 * world unlock, part customization and car select screens so that each coin spend first goes
 * through checkIfItIsPossibleToBuyWithCoinsAndOfferMoreCoinsIfNot. That check resolves at once
 * when the balance covers the price; otherwise it may send the player to the buy coins screen.
 * onBillingSupported binds that screen's buttons to coin IAPs and, after a successful purchase,
 * raises afterBuyCoinsScreenPurchase so a waiting check can resolve. gameCoins and that event are
 * the state shared between the two paths.
 */
using Assets.Code.Configuration;
using Assets.Code.Currency;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.CarCustomization;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.Unlock;
using Assets.Code.Screens.enums;
using Assets.Code.Utils;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELGame.tlpiab.subscriptions;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using System;
using System.Collections.Immutable;
using System.Linq;
using Code.Screens.Forwarded;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Data.typeclasses;
using com.beltelor.LORVARELLib.dispose;
using UnityEngine;

namespace Assets.Code.Init
{
    public class PurchasesInitPartFKRs : PurchasesInitPart
    {
        private readonly FKRsGameConfig gameConfig;
        private readonly GameCoinsModel gameCoins;
        private readonly GameCoinsView.Init gameCoinsView;
        private readonly LazyVal<BuyCoinsScreen.Init> buyCoinsScreen;
        /// <summary>
        /// Looked up by button position on the buy coins screen, so it needs an entry for every
        /// button there.
        /// </summary>
        private readonly ImmutableList<VirtualCurrencyIAP> coinsIAPs;

        public PurchasesInitPartFKRs(
            PurchasesInitPartArgs baseArgs, FKRsGameConfig gameConfig, GameCoinsModel gameCoins, 
            GameCoinsView.Init gameCoinsView, LazyVal<BuyCoinsScreen.Init> buyCoinsScreen, 
            ImmutableList<VirtualCurrencyIAP> coinsIAPs
        ) : base(baseArgs) {
            this.gameConfig = gameConfig;
            this.gameCoins = gameCoins;
            this.gameCoinsView = gameCoinsView;
            this.buyCoinsScreen = buyCoinsScreen;
            this.coinsIAPs = coinsIAPs;
        }

        /// <summary>
        /// Raised once per completed coin-pack purchase, after the screen is popped; a pending coin
        /// check adds a handler here while it waits.
        /// </summary>
        private event Action afterBuyCoinsScreenPurchase;

        public override void init() {
            base.init();

            // With testing shortcuts enabled, a fixed 600 replaces the configured world unlock
            // duration.
            var unlockTime = TestingShortcuts.enabled ? 600f : gameConfig.generalKids.worldUnlockDuration;
            screens.worldUnlock.onComplete(worldUnlockScreen => {
                // A watched rewarded video unlocks the selected world for unlockTime. backTo runs
                // first so that car select is pushed directly on top of world select.
                worldUnlockScreen.watchedIncentivized.subscribe(worldUnlockScreen.gameObject, _ => {
                    analytics.report(new AE_RVWatchedForWorld(selectedWorld.value.name));
                    selectedWorld.value.unlockTimed(unlockTime);
                    sc.backTo(screens.worldSelect.strict);
                    sc.goToNextScreen(screens.carSelect.strict.value);
                });
                worldUnlockScreen.buyWithCoins.gameObject.SetActive(true);
                var worldPrice = gameConfig.coins.worldCoinPrice;
                worldUnlockScreen.coinPrice.text = worldPrice.s();
                worldUnlockScreen.buyWithCoins.onClick.subscribe(worldUnlockScreen.gameObject, _ => {
                    // The world is captured at click time, so the purchase applies to this world
                    // even if the selection changes before the check resolves.
                    var world = selectedWorld.value;
                    checkIfItIsPossibleToBuyWithCoinsAndOfferMoreCoinsIfNot(worldPrice, "buying_world", selectedWorld.value.name)
                        .onComplete(enoughCoins => { if (enoughCoins) buyWorld(world, worldPrice); });
                });
            });
            // Runs only when screensInitPart is a ScreensInitPartFKR that has a customization
            // screen. Parts are bought without a confirmation dialog.
            foreach (var f in F.opt(screensInitPart as ScreensInitPartFKR).flatMap(a => a.customizationScreenOpt))
                f.onComplete(screen => screen.unlockPartWithCoins.subscribe(screen.gameObject, data =>
            {
                checkIfItIsPossibleToBuyWithCoinsAndOfferMoreCoinsIfNot(data.price, "buying_part", data.uniqueId)
                        .onComplete(enoughCoins => { if (enoughCoins) buyPart(data.uniqueId, data.price, data.unlock); });
            }));
            screens.carSelect.onComplete(screenRx =>
            {
                // Holds the button handlers for the current car select init. It is disposed on
                // every emission so that handlers for a replaced init do not keep firing.
                var carUnlocksSubscriptions = new DisposableTracker();
                screenRx
                    .map(init => F.opt(init as CarSelectScreen.Init).map(a => a.carUnlocksData))
                    .subscribe(tracker, carUnlocksOpt =>
                    {
                        carUnlocksSubscriptions.Dispose();
                        foreach (var carUnlocks in carUnlocksOpt)
                        {
                            // Unlock-all is wired only when an IAB exists. A click does nothing
                            // unless billing is reported as supported at that moment.
                            foreach (var tlpIab in tlpIabOpt)
                            {
                                carUnlocks.unlockAllContent.subscribe(carUnlocksSubscriptions, _ => {
                                    foreach (var iabSupported in tlpIab.billingSupported.value.flatten())
                                        buyAllClicked(iabSupported, false);
                                });
                            }

                            carUnlocks.unlockCarWithCoins.subscribe(carUnlocksSubscriptions, _ => {
                                var carUnlocksController = carUnlocks.controller;
                                // The price is read at click time, while the remaining time is
                                // read only when the check completes.
                                var unlockTimerToZeroPrice = carUnlocksController.currentPrice;
                                Action unlockTimerToZero = () => carUnlocksController.setTimerToZero();
                                // currentUnlockableCar is an option: with no unlockable car, the
                                // click does nothing.
                                foreach (var car in carUnlocks.currentUnlockableCar)
                                {
                                    checkIfItIsPossibleToBuyWithCoinsAndOfferMoreCoinsIfNot(unlockTimerToZeroPrice, "buying_unlock_timer", car.binding.uniqueIdentifier)
                                        .onComplete(enoughCoins => { 
                                            if (enoughCoins) 
                                                buyCarUnlockTimerToZero(car, carUnlocksController.remainingUnlockTime, unlockTimerToZeroPrice, unlockTimerToZero); 
                                        });
                                }
                            });
                        }
                    });
            });
        }

        /// <summary>
        /// Resolves to whether the balance covers price. For example, with 30 coins and a price of
        /// 50, it reports AE_NotEnoughCoins. If billing is supported, it asks the player; declining
        /// gives false, and accepting opens the buy coins screen. The result then waits for either
        /// a purchase, which re-compares coins with price, or the screen closing, which gives
        /// false.
        /// </summary>
        private Future<bool> checkIfItIsPossibleToBuyWithCoinsAndOfferMoreCoinsIfNot(int price, string analyticsContext, string itemName) {
            if (gameCoins.coins >= price) return Future.successful(true);
            analytics.report(new AE_NotEnoughCoins(analyticsContext, itemName));
            if (tlpIabOpt.flatMap(a => a.billingSupported.value.flatten()).isSome)
                return BuyBoxScreen.notEnoughCoinsDialog(dialogFactory.strict).flatMap(result =>
                  {
                      if (!result) return Future.successful(false);
                      return Future<bool>.async(promise =>
                      {
                          // Registered on the shared event and removed by the close callback.
                          // Using tryComplete there keeps a close after a purchase from completing
                          // the promise a second time.
                          Action onPurchase = () => promise.complete(gameCoins.coins >= price);
                          afterBuyCoinsScreenPurchase += onPurchase;
                          sc.goToNextScreen(new BuyCoinsScreen.InitEphemeral(buyCoinsScreen.strict, () => {
                              afterBuyCoinsScreenPurchase -= onPurchase;
                              promise.tryComplete(false);
                          }));
                      });
                  });
            // Without billing support, the player only sees an info dialog and the result is
            // false.
            BuyBoxScreen.notEnoughCoinsInfo(dialogFactory.strict);
            return Future.successful(false);
        }

        /// <summary>
        /// Shows a confirmation question. Only Yes deducts the price and runs unlockAction.
        /// reportAnalytics is called here only with false, so any success report has to come from
        /// unlockAction.
        /// </summary>
        private void buyDialog(
            Act<bool> reportAnalytics, Action unlockAction, int price, string action
        ) {
            var buttonData1 = new ModalDialog.ButtonData(
                new ModalDialog.ButtonCommonData("Yes", ModalDialog.ButtonColor.GREEN),
                new ModalDialog.BA_Code(
                    () => {
                        gameCoins.coins -= price;
                        unlockAction();
                    }
                )
            );

            // The same decline action backs the No button and is also passed as the dialog's last
            // argument.
            var buttonData2 = new ModalDialog.BA_Code(() => reportAnalytics(false));

            var buttonData3 = new ModalDialog.ButtonData(
                new ModalDialog.ButtonCommonData("No", ModalDialog.ButtonColor.ORANGE),
                buttonData2
            );


            dialogFactory.strict.createQuestion(
                $"Are you sure you want to spend {price} coins to {action}?",
                buttonData1,
                buttonData3,
                buttonData2
            );
        }

        /// <summary>
        /// The unlock path reports success itself, then returns to world select and opens car
        /// select on top of it.
        /// </summary>
        private void buyWorld(WorldModel world, int price) {
            void unlockWorld() {
                world.unlockPermanently();
                reportAnalytics(true);
                sc.backTo(screens.worldSelect.strict);
                sc.goToNextScreen(screens.carSelect.strict.value);
            }

            void reportAnalytics(bool success) => analytics.report(
                new AE_WorldUnlockConfirmation(
                    world.name,
                    AE_WorldUnlockConfirmation.Method.Coins,
                    success,
                    price
                )
            );
            
            buyDialog(reportAnalytics, unlockWorld, price, "buy this world");
        }

        /// <summary>
        /// unlockCar is passed through unchanged, so within this method analytics is reported only
        /// when the player declines.
        /// </summary>
        private void buyCarUnlockTimerToZero(CarsSkinModel car, Duration timeRemaining, int price, Action unlockCar) {
            void reportAnalytics(bool success)
                =>
                    analytics.report(new AE_CarUnlockedByUser(
                        success,
                        timeRemaining,
                        price,
                        AE_UnlockedByUser.Method.Coins,
                        car.binding.uniqueIdentifier
                    ));

            buyDialog(reportAnalytics, unlockCar, price, "unlock this car");
        }

        /// <summary>
        /// Deducts without a dialog. The caller has already checked that the balance covers price.
        /// </summary>
        void buyPart(string uniqueId, int price, Action unlockPart)
        {
            gameCoins.coins -= price;
            unlockPart();
        }

        protected override void onBillingSupported(Option<ISubscriptionHandler> subscriptions, ITLPSupportedIAB iab, ImmutableArray<WorldModel> wModels, LazyVal<UIClickForwarder> noAdsButton) {
            base.onBillingSupported(subscriptions, iab, wModels, noAdsButton);

            // Skips the screen change when the buy coins screen is already active, so it is not
            // pushed twice.
            gameCoinsView.onBuyCoinsClicked.subscribe(tracker, _ => {
                if (sc.active.value.screenType != ScreensEnum.BuyCoins) {
                    sc.eventStream.push(new ScreenEventChangeToScreen(buyCoinsScreen.strict));
                }
            });
            // Store views are tracked each time the screen becomes active, not just once.
            buyCoinsScreen.onComplete(s => s.onBecomeActiveObs.subscribe(s.gameObject, _ => iab.trackStoreView()));
            // Each button is paired by index with a coin IAP. Its labels are filled in, and its
            // clicks are mapped to that IAP. joinAll merges all the click streams into one stream
            // of IAPs.
            buyCoinsScreen
                .asFuture()
                .flatMap(s => 
                s.buttons
                 .Select((currentButton, i) => {
                     var iap = coinsIAPs[i];
                     var state = iab.getState(iap);

                     // Shows the configured price until the store price arrives. For example, 199
                     // cents becomes 1.99, formatted with the current culture.
                     currentButton.price.text = $"{(iap.price(iab.store.storeKind).cents * 0.01):F}";
                     state.storePrice.onComplete(price => currentButton.price.text = price.price);
                     
                     currentButton.amount.text = iap.amount.ToString();
                     // Packs with no extra coins get an empty label.
                     currentButton.freeAmount.text = iap.extraAmount > 0 ? $"+ {iap.extraAmount} free!" : "";

                     return currentButton.button.onClick.map(_ => iap);
                 })
                 .ToList()
                 .joinAll()
            )
                 .subscribe(tracker, iap => {
                     PurchasesInitPart.purchaseItem(sc, useParentalGate, analytics, iab, iap, screens, dialogFactory, null)
                    .onComplete(success => {
                        if (success) {
                            // The saved balance rises at once, while the shown balance (viewCoins)
                            // catches up only after the coins animation's first stage completes.
                            gameCoins.savedCoins += iap.totalAmount;
                            buyCoinsScreen
                                .strict
                                .coinsAcquired(iap.totalAmount, gameCoinsView.iconPosition)
                                .onComplete(f => {
                                    gameCoins.viewCoins = gameCoins.savedCoins;
                                    f.onComplete(intent => { // Screen Pop
                                        // Copied before the back action, so the handlers
                                        // registered now still run even if closing the screen
                                        // removes them from the event.
                                        var afterPurchase = afterBuyCoinsScreenPurchase;
                                        sc.userClickedBack(); 
                                        afterPurchase?.Invoke();
                                    });
                                });
                        }
                    });
                });
        }
    }
}
