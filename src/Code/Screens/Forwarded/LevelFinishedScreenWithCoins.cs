/*
 * Runs the results screen shown after a level. prepareForShowing hides every part, rolls the
 * reward when the level was won, and stores a chain of futures in workflow, which onEnter then
 * starts. On a win the chain shows the stars, opens the box, and then runs either the car path or
 * the coins path before the outro and an interstitial. On a loss it shows the failure screen, the
 * timers, and then the interstitial, buttons and rate-us dialog. The coins on screen come from one
 * reactive counter that is driven by tweens, and three subjects let outside code follow the box
 * being shown, opened and counted.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.LevelFinish;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.Forwarded {
    /// <summary>
    /// The serialized fields hold the scene objects that the nested Init drives; Init reaches them
    /// through its backing reference.
    /// </summary>
    public class LevelFinishedScreenWithCoins : LevelFinishedScreen {
        #region Inspector variables
        [SerializeField, NotNull] UIClickForwarder box;
        [SerializeField, NotNull] protected WinningsBox winningsBox;
        [SerializeField, NotNull] protected InvisibleUIClickEventsReceiver buttonDisable;
        [SerializeField, NotNull] protected WatchIncentivizedAdButton watchIncentivizedAdButton;
        [SerializeField, NotNull] GameObject coinPile;
        [SerializeField, NotNull] UnityEngine.UI.Text coinAmount;

        /// <summary>
        /// Casts the config to FKRsGameConfig, so passing any other IGameSpecificConfig throws
        /// InvalidCastException before an Init is built.
        /// </summary>
        public override LevelFinishedScreenBase.Init createScreen(
            IObserver<ScreenEvent> eventStream, 
            WorldModel world,
            IGameSpecificConfig config, 
            GameConfigCommon commonConfig, 
            LORVARELAnalytics analytics, 
            Option<GameCoinsModel> coinsModelOpt, 
            Option<SoundInfo> watchAdToGetMoreCoinsSound,
            Future<LORVARELAds> adsF,
            CarMaterialFactory carMaterialFactory
        ) => 
            new Init(this, eventStream, world, (FKRsGameConfig) config, commonConfig, analytics, coinsModelOpt, watchAdToGetMoreCoinsSound, adsF, carMaterialFactory);
        #endregion

        #region LevelFinishedScreen.Init implementation
        /// <summary>
        /// Holds the per-showing state and builds every step of the results flow as a
        /// Future&lt;Unit&gt;, so the steps can be chained with flatMap in prepareForShowing.
        /// </summary>
        public class Init : LevelFinishedScreen.Init {
            public IObservable<Unit> onBoxShown => _onBoxShown;
            public IObservable<Either<CarWinnings, CurrencyWinnings>> onBoxOpened => _onBoxOpened;
            public IObservable<Unit> onCoinsCounted => _onCoinsCounted;

            /// <summary>
            /// Passed to the watch-ad button's Init together with the cooldown length from the
            /// level finish settings.
            /// </summary>
            const string REWARDED_PREF_KEY = "finish-rewarded-coooldown";
            readonly LevelFinishedScreenWithCoins backing;
            readonly LORVARELAnalytics analytics;
            readonly WorldModel world;
            readonly FKRsGameConfig config;
            /// <summary>
            /// Holds the coin number shown on screen; the constructor binds it to the coinAmount
            /// text, and tweens step it towards a target.
            /// </summary>
            readonly IRxRef<int> currencyCurrent = RxRef.a(0);
            /// <summary>
            /// Set on each winning prepareForShowing and read later by the workflow and the ad
            /// button handler.
            /// </summary>
            Winnings winnings;
            bool levelWon;
            readonly GameCoinsModel gameCoins;
            readonly WatchIncentivizedAdButton.Init watchIncentivizedInit;
            readonly Option<SoundInfo> watchAdToGetMoreCoinsSound;
            readonly GameConfigCommon commonConfig;
            readonly CarMaterialFactory carMaterialFactory;

            WinningsBox winningsBox => backing.winningsBox;
            readonly Subject<Unit> _onBoxShown = new Subject<Unit>();
            readonly Subject<Either<CarWinnings, CurrencyWinnings>> _onBoxOpened = new Subject<Either<CarWinnings, CurrencyWinnings>>();
            readonly Subject<Unit> _onCoinsCounted = new Subject<Unit>();
            /// <summary>
            /// Seeded from the current time and passed by ref to the random helpers, so each roll
            /// moves the generator forward.
            /// </summary>
            Rng rng = Rng.now;
            /// <summary>
            /// Stays true while the box pop or outro animation runs; handleBack reads it.
            /// </summary>
            bool particlesAnimating;

            public Init(
                LevelFinishedScreenWithCoins backing, 
                IObserver<ScreenEvent> eventStream, 
                WorldModel world, 
                FKRsGameConfig config,
                GameConfigCommon commonConfig,
                LORVARELAnalytics analytics, 
                Option<GameCoinsModel> coinsModelOpt, 
                Option<SoundInfo> watchAdToGetMoreCoinsSound,
                Future<LORVARELAds> adsF,
                CarMaterialFactory carMaterialFactory
            ) : base(backing, eventStream, world, adsF) {
                this.world = world;
                this.config = config;
                this.commonConfig = commonConfig;
                this.analytics = analytics;
                this.backing = backing;
                this.carMaterialFactory = carMaterialFactory;
                this.watchAdToGetMoreCoinsSound = watchAdToGetMoreCoinsSound;
                gameCoins = coinsModelOpt.get;
                // The subscription is tied to the screen's GameObject, so every change to
                // currencyCurrent rewrites the label while that object exists.
                currencyCurrent.subscribe(backing.gameObject, v => backing.coinAmount.text = v.ToString());
                watchIncentivizedInit = new WatchIncentivizedAdButton.Init(backing.watchIncentivizedAdButton, REWARDED_PREF_KEY, config.levelFinishSettings.finishRewardedCooldown);
                watchIncentivizedInit.uiClick.subscribe(backing.gameObject, _ => {
                    // A click during the cooldown does nothing, so the doubling ad cannot be
                    // replayed before the stored timer runs out.
                    if (!watchIncentivizedInit.adCooldownFinished) return;
                    // The loop body runs only when the current winnings hold currency; a car win
                    // has no right value, so the click is ignored.
                    foreach (var rewardedCoinsQuantity in this.winnings.value.rightValue)
                        showAdToDoubleCoin(rewardedCoinsQuantity);
                });

                ((IObservable<bool>) gameCoins.rewardedAdAvailable).subscribe(backing.gameObject, isAdAvailable => watchIncentivizedInit.changeShakeState(isAdAvailable && watchIncentivizedInit.adCooldownFinished));
            }
            #endregion

            #region Mechanics

            /// <summary>
            /// Completes when the box has finished popping or when the player taps the box,
            /// whichever comes first. For example, with a duration of 0.4 s and a delay of 0.1 s
            /// the automatic path fires after 1.0 s.
            /// </summary>
            Future<Unit> showWinningBox() {
                var f = Future<Unit>.async(out var promise);
                winningsBox.gameObject.SetActive(true);
                winningsBox.boxClosed.gameObject.SetActive(true);
                winningsBox.boxPopAnimation.DORestart();
                foreach (var animation in backing.winningsBox.enabledBoxAnimations) animation.DORestart();
                particlesAnimating = true;

                _onBoxShown.push(F.unit);

                // Resets the rotation of the closed box so that a tilt left by an earlier showing
                // does not carry over.
                winningsBox.boxClosed.transform.rotation = Quaternion.identity;

                ASync.WithDelay(
                winningsBox.boxPopAnimation.duration + winningsBox.boxPopAnimation.delay + 0.5f, 
                () => {
                    // tryComplete is used because a box tap may already have completed the
                    // promise, and completing it a second time must not fail.
                    promise.tryComplete(Unit.instance);
                    particlesAnimating = false;
                },
                backing);

                var clickOnTheBoxSub = backing.box.onClick.subscribe(_ => promise.tryComplete(Unit.instance));
                // Drops the tap handler once the future is done, so later taps on the box do not
                // try to complete it again.
                f.onComplete(_ => clickOnTheBoxSub.unsubscribe());
                return f;
            }

            /// <summary>
            /// Spawns coinsToSpawn clickable coins and waits until the player has tapped all of
            /// them or has pressed next.
            /// </summary>
            Future<Unit> showCoinsWin() {
                Future<Unit> f = Future<Unit>.async(out var promise);
                var winBox = backing.winningsBox;
                var coinsToClick = winBox.coinsToClick;

                coinsToClick.gameObject.SetActive(true);
                coinsToClick.spawnCoinsToClick(winBox.coinsToSpawn);
                coinsToClick.next.gameObject.SetActive(true);
                // Stops the glitter that openWinningBox started, while the coins are being
                // collected.
                winBox.glitter.Stop();

                void Complete() {
                    coinsToClick.gameObject.SetActive(false);
                    promise.complete(Unit.instance);
                }

                var subCoinsClicked = coinsToClick.coinsClicked.subscribe(clickedCount => {
                    // Compares the running click count with the spawn count; with 5 spawned coins,
                    // the fifth click completes the step.
                    if (clickedCount >= winBox.coinsToSpawn) Complete();
                });
                var subNextClicked = coinsToClick.next.onClick.subscribe(_ => Complete());

                // Both handlers are dropped on completion, so the path that did not fire cannot
                // complete the promise later.
                f.onComplete(_ => {
                    subNextClicked.unsubscribe();
                    subCoinsClicked.unsubscribe();
                });

                return f;
            }

            /// <summary>
            /// Shows the won car with either a play button or a watch-ad button. Every subscription
            /// goes into one tracker, which is disposed when the future completes.
            /// </summary>
            Future<Unit> showCarWin(CarWinnings carWin) => Future<Unit>.async((promise, f) => {
                var tracker = new DisposableTracker();

                var carButton = backing.winningsBox.carButton;
                var rewardedShown = RxRef.a(false);
                var rewardedRequired = commonConfig.rewardedAdRequiredToWinCar;
                // Decides whether the ad must be watched before the car can be played. The ad is
                // forced while a rewarded ad is available, none has been watched yet, and the
                // config requires one. If the ads future has not resolved, the value stays false.
                var shouldForceRewarded = adsF.value.map(ads => ads.rewardedAdAvailable.zip(
                    rewardedShown, 
                    (rewardedAvailable, rewShown) => rewardedAvailable && !rewShown && rewardedRequired
                )).getOrElse(RxRef.a(false));
                // Switches between the play and watch-ad buttons each time the forcing condition
                // changes. After a watched ad, rewardedShown turns it false and the play button
                // appears.
                tracker.track(shouldForceRewarded.subscribe(backing.gameObject, shouldShow => {
                    carButton.play.gameObject.SetActive(!shouldShow);
                    carButton.watchAd.gameObject.SetActive(shouldShow);
                }));

                carButton.gameObject.SetActive(true);
                carButton.setModel(carWin.car, carMaterialFactory);
                carButton.showCarSprite.value = true;

                System.Action completeAndHide = () => {
                    // Unlocks the car only when no ad is still being forced; a forced car that is
                    // closed without a watched ad stays locked.
                    if (!shouldForceRewarded.value) carWin.car.unlockPermanently();
                    carButton.gameObject.SetActive(false);
                    promise.complete(Unit.instance);
                };

                carButton.close.onClick.subscribeForOneEvent(tracker, _ => completeAndHide());
                carButton.play.onClick.subscribeForOneEvent(tracker, _ => {
                    // Pushes the car to the base screen's selection stream before hiding, so it
                    // becomes the chosen car.
                    _selectNewCar.push(carWin.car);
                    completeAndHide();
                });
                // Uses a plain subscribe rather than a one-shot one, so the player can try again
                // when an ad is skipped or fails. Only a video that was really watched unlocks the
                // car.
                carButton.watchAd.onClick.subscribe(tracker, _ => {
                    foreach (var ads in this.adsF.value)
                    foreach (var result in ads.showRewarded(this.analyticsScreenName()))
                    result.videoWatched.onComplete(watched => {
                        if (watched) {
                            carWin.car.unlockPermanently();
                            rewardedShown.value = true;
                        }
                    });
                });
                f.onComplete(_ => tracker.Dispose());
            });

            /// <summary>
            /// Waits for the ads future, then shows a rewarded ad. A watched video restarts the
            /// cooldown, hides the button, and credits fullAmount a second time on top of the
            /// amount credited in prepareForShowing. The counter is then tweened to twice the
            /// amount, so a win of 50 ends with 100 shown. A skipped video, or no ad result,
            /// completes at once.
            /// </summary>
            Future<Unit> showAdToDoubleCoin(CurrencyWinnings coins) => this.adsF.flatMap(
                (ads) => {
                    foreach (var adResult in ads.showRewarded(this.analyticsScreenName())) {
                        var watchedAdToDouble = adResult.videoWatched;
                        return watchedAdToDouble.flatMap(
                            (watched) => {
                                if (watched) {
                                    watchIncentivizedInit.resetCooldownTimer();
                                    watchIncentivizedInit.setActive(false);
                                    gameCoins.coins += coins.fullAmount;
                                    var doubleTheCoins = coins.fullAmount * 2;
                                    return Future<Unit>.async(p =>
                                        numbers.Add(new LinearTweenData(currencyCurrent, doubleTheCoins, 330.milli(), () => p.complete(F.unit)))
                                    );
                                }
                                return Future.successful(F.unit);
                            }
                        );
                    }

                    return Future.successful(F.unit);
                }
            );
            /// <summary>
            /// Writes the amount to both pile labels and scales the popup in from zero. The promise
            /// is completed only from closeFreeCoinPopup, after the popup has shrunk.
            /// </summary>
            Future<Unit> showFreeCoinsPopup(CurrencyWinnings coins) {
                Future<Unit> f = Future<Unit>.async(out var promise);
                var freeCoinsPopUp = backing.winningsBox.freeCoinsPopup; 

                var coinText = coins.fullAmount.ToString();
                winningsBox.leftPileText.text = coinText;
                winningsBox.rightPileText.text = coinText;

                void closeFreeCoinPopup() =>
                    freeCoinsPopUp.transform.DOScale(Vector3.zero, 0.33f).Play().OnComplete(() => {
                        freeCoinsPopUp.gameObject.SetActive(false);
                        // Restores the scale once the popup has shrunk to zero, so the From()
                        // tween on the next opening grows it back to full size.
                        freeCoinsPopUp.transform.localScale = Vector3.one;
                        promise.complete(Unit.instance);
                    });

                ISubscription closeSub = freeCoinsPopUp.closeButton.onClick.subscribeForOneEvent((_) => {
                    // Closing without watching turns the cooldown button on, so the doubling ad
                    // can still be reached later from the screen.
                    watchIncentivizedInit.setActive(true);
                    watchIncentivizedInit.animateIn();
                    closeFreeCoinPopup();
                });
                ISubscription watchSub = freeCoinsPopUp.watchAd.onClick.subscribeForOneEvent((_) => {
                    // Hides the popup at once while the ad plays, then runs the closing tween
                    // after the doubling flow ends, whatever its outcome.
                    freeCoinsPopUp.gameObject.SetActive(false);
                    var addToDoubleCoins = showAdToDoubleCoin(coins);
                    addToDoubleCoins.onComplete((__) => closeFreeCoinPopup());
                });
                // Each handler fires only once, and both are dropped on completion so the button
                // that was not used cannot act later.
                f.onComplete((_) => {
                   watchSub.unsubscribe();
                   closeSub.unsubscribe();
                });
                freeCoinsPopUp.gameObject.SetActive(true);
                freeCoinsPopUp.transform.DOScale(Vector3.zero, 0.33f).From().Play();
                return f;
            }

            protected override ScreenEvent onHomeClicked => ScreenEventHomeClicked.instance;

            #region States

            /// <summary>
            /// Resets the counter to zero and adds a 330 ms linear tween towards the coin amount.
            /// The promise completes from the tween's finish callback.
            /// </summary>
            Future<Unit> coinTimer(int coins) {
                Future<Unit> f = Future<Unit>.async(out var promise);
                currencyCurrent.value = 0;
                numbers.Add(new LinearTweenData(currencyCurrent, coins, 330.milli(), () => { promise.complete(Unit.instance); }));

                return f;
            }

            /// <summary>
            /// Always returns a completed future. Errors are logged rather than thrown, so the
            /// chained workflow keeps going.
            /// </summary>
            protected Future<Unit> setParticleSystemsActive(bool value) {
                try {
                    winningsBox.openingFlash.gameObject.SetActive(value);
                    winningsBox.openingFlashBang.gameObject.SetActive(value);
                    if (value) {
                        winningsBox.openingFlash.Play();
                        winningsBox.openingFlashBang.Play();
                    }
                    else {
                        winningsBox.openingFlash.Stop();
                        winningsBox.openingFlashBang.Stop();
                    }
                }
                catch (System.Exception ex) {
                    // This shouldn't happen ever, but we want to know when it does,
                    // since the game flow take a soft-lock otherwise
                    Log.d.error(
                        $"Error when activating/deactivating particles {nameof(winningsBox)} {(winningsBox == null)}" +
                        $", LevelFinishedScreenWithCoins {(backing != null)}",
                        ex
                    );
                }
                return Future<Unit>.successful(Unit.instance);
            }

            /// <summary>
            /// Starts the flash effects, then after 0.25 s sets the closed box and the glitter, and
            /// completes after prizePopDelay more seconds. The winning workflow passes (false,
            /// true, 0), which hides the closed box, shows the glitter, and completes right after.
            /// </summary>
            protected virtual Future<Unit> openWinningBox(bool closedBoxActive, bool glitterActive, float prizePopDelay) {
                Future<Unit> f = Future<Unit>.async(out var promise);
                setParticleSystemsActive(true);

                // Slight delay between animations allows for the effect to be very dynamic. Win!
                ASync.WithDelay(0.25f, () => {
                    winningsBox.boxClosed.gameObject.SetActive(closedBoxActive);
                    winningsBox.glitter.gameObject.SetActive(glitterActive);
                    winningsBox.openingFlashBang.gameObject.SetActive(glitterActive);
                    winningsBox.glitter.Play();
                    ASync.WithDelay(prizePopDelay, () => promise.tryComplete(Unit.instance));
                });

                return f;
            }

            /// <summary>
            /// Reports the button render to analytics in every case. When an ad is ready and the
            /// cooldown is over, it plays the sound and waits for the free-coins popup. During the
            /// cooldown it shows and animates the button without waiting. With no ad, it completes
            /// at once.
            /// </summary>
            protected virtual Future<Unit> currencyBoxOpened(CurrencyWinnings currencyWinnings) {
                Future<Unit> f = Future<Unit>.async(out var promise);
          
                var rewardedAdIsAvailable = gameCoins.rewardedAdAvailable.value;

                analytics.report(new AE_LORVARELAds_IncentivizedButtonRender(
                    rewardedAdIsAvailable,
                    nameof(LevelFinishedScreenWithCoins)
                ));

                if (rewardedAdIsAvailable) {
                    // Turns the button on only during the cooldown; when the cooldown is over, the
                    // popup offers the ad instead.
                    watchIncentivizedInit.setActive(!watchIncentivizedInit.adCooldownFinished);
                    if (watchIncentivizedInit.adCooldownFinished) {
                        watchAdToGetMoreCoinsSound.playIfSet();
                        showFreeCoinsPopup(currencyWinnings).onComplete((_) => promise.complete(Unit.instance));
                    }
                    else {
                        watchIncentivizedInit.animateIn();
                        promise.complete(Unit.instance);
                    }
                }
                else promise.complete(Unit.instance);

                return f;
            }

            /// <summary>
            /// Plays the pop animation backwards and waits its duration. It then signals
            /// onCoinsCounted, also after a car win, tears down the box and its effects, and shows
            /// rate-us and the buttons.
            /// </summary>
            Future<Unit> outro() {
                Future<Unit> f = Future<Unit>.async(out var promise);
                winningsBox.boxPopAnimation.DOPlayBackwards();
                particlesAnimating = true;

                ASync.WithDelay(winningsBox.boxPopAnimation.duration, () => {
                    _onCoinsCounted.push(F.unit);

                    particlesAnimating = false;

                    winningsBox.gameObject.SetActive(false);

                    winningsBox.carButton.gameObject.SetActive(false);
                    backing.buttonDisable.gameObject.SetActive(false);

                    setParticleSystemsActive(false);
                    foreach (var animation in backing.winningsBox.enabledBoxAnimations)
                    {
                        animation.DOPause();
                    }
                    winningsBox.glitter.gameObject.SetActive(false);
                    winningsBox.glitter.Stop();

                    showRateUsDialog();
                    showButtons();
                    promise.complete(Unit.instance);
                });

                return f;
            }

            /// <summary>
            /// Picks a car only when at least one locked car exists and either this finish count is
            /// in the guaranteed list or a roll falls at or below the base chance. For example,
            /// with a chance of 0.1 a roll of 0.05 gives a car. With no eligible car the result is
            /// always currency.
            /// </summary>
            protected virtual Either<CarWinnings, CurrencyWinnings> getRandomWinnings(uint finishedTimes, LevelFinishRewards rewards, List<CarsSkinModel> eligibleCars, int currencyWinnings, Option<FinishPlace> placeFinishedOpt) {
                return eligibleCars.Count > 0 && (rewards.guaranteedCarWinningAfter.Contains(finishedTimes) || rng.nextFloat(ref rng) <= rewards.baseCarWinningChance) ?
                    (Either<CarWinnings, CurrencyWinnings>) new CarWinnings(eligibleCars.random(ref rng).get) :
                    new CurrencyWinnings(currencyWinnings);
            }

            /// <summary>
            /// Scales distance by coinsPerUnit, by one plus a draw from randomBar, and by 30 over
            /// the top speed, then floors. For example, a distance of 1000 at 0.1 coins per unit
            /// with a draw of 0.2 and a top speed of 60 gives 1000*0.1*1.2*30/60 = 60.
            /// </summary>
            static int generateCurrencyWinnings(float distance, float maxSpeed, LevelFinishRewards rewards, ref Rng rng) {
                // Final reward calculated as:
                // ((distance * rewards.coinsPerUnit) * random expected) * expected speed / max speed
                return Mathf.FloorToInt(distance * rewards.coinsPerUnit * (1 + rng.nextFloatInRange(rewards.randomBar, ref rng)) * 30f / maxSpeed);
            }

            /// <summary>
            /// Turns off every part of the result UI, so nothing that an earlier showing left on
            /// stays visible before the new workflow builds the screen up again.
            /// </summary>
            protected void hideAll() {
                backing.buttonDisable.gameObject.SetActive(false);
                backing.coinPile.SetActive(false);
                watchIncentivizedInit.setActive(false);
                winningsBox.boxClosed.gameObject.SetActive(false);
                winningsBox.gameObject.SetActive(false);
                winningsBox.freeCoinsPopup.gameObject.SetActive(false);
                winningsBox.coinsToClick.next.gameObject.SetActive(false);
            }

            public override void prepareForShowing(LevelId levelId, LevelCompletedData data, Option<AdvancedLevelResult> advancedResult, bool firstPlayExperience) {
                base.prepareForShowing(levelId, data, advancedResult, firstPlayExperience);
                // Clears the counter so the label does not show an earlier amount before the tween
                // starts.
                currencyCurrent.value = 0;

                hideAll();

                levelWon = data.won;

                if (levelWon) {
                    var finishSettings = config.levelFinishSettings;
                    // Only locked cars can be won; default cars are left out by the world model's
                    // list.
                    var eligibleCars = world.carsSkinModelsWithoutDefaultCars.Where(c => !c.isUnlocked.value).ToList();
                    var coinMultiplier = data.coinMultiplier.getOrElse(1f);
                    // The level's coin multiplier defaults to 1, and the int cast truncates; 60
                    // coins at 1.5 gives 90, and 61 at 1.5 gives 91.
                    var currencyWinnings = (int) (generateCurrencyWinnings(data.distance, data.maxSpeed, finishSettings, ref rng) * coinMultiplier);

                    winnings = new Winnings(getRandomWinnings(data.finishedTimes.value, finishSettings, eligibleCars, currencyWinnings, data.finishPlaceOpt));

                    // A coin win is credited to the coins model here, before any animation runs;
                    // the later steps only animate the number.
                    winnings.value.voidFold(
                        car => {
                            winningsBox.carButton.setModel(car.car, carMaterialFactory); 
                            winningsBox.carButton.showCarSprite.value = true;
                        },
                        currency => gameCoins.coins += currency.fullAmount
                    );

                    backing.coinPile.SetActive(false);
                    backing.buttonDisable.gameObject.SetActive(true);
                    winningsBox.boxClosed.gameObject.SetActive(true);
                    winningsBox.gameObject.SetActive(false);

                    // Stored as a lambda rather than started, so none of this runs until onEnter
                    // calls it. Each flatMap waits for the step before it to finish.
                    workflow = () => showCompleteScreen()
                        .flatMap(_ => refreshTimers(data).zip(
                            showStars(),
                            (__, ___) => F.unit))
                        .flatMap(_ => changeStarsState(false))
                        .flatMap(_ => hideBackground())
                        .flatMap(_ => showWinningBox())
                        .flatMap(_ => {
                            // Announces the winnings at the moment the box opens, before the prize
                            // itself is shown.
                            _onBoxOpened.push(winnings.value);
                            return openWinningBox(false, true, 0);
                        })
                        .flatMap(_ => winnings.value.fold(
                             carWinnings => showCarWin(carWinnings)
                                .flatMap(__ => showCompleteScreen())
                                .flatMap(__ => changeStarsState(true)),
                             coinWin => showCoinsWin()
                                .flatMap(__ => showCompleteScreenWithCoins())
                                .flatMap(__ => changeStarsState(true))
                                .flatMap(__ => coinTimer(coinWin.fullAmount))
                                .flatMap(__ => currencyBoxOpened(coinWin))
                        ))
                        .flatMap(_ => outro())
                        .flatMap(_ => showAdIfNotTest(data.testModeRestart));
                }
                else {
                    // A lost level has no box; it goes straight through the failure screen and the
                    // timers to the interstitial, buttons and rate-us dialog.
                    workflow = () => showFailedScreen()
                        .flatMap(_ => refreshTimers(data))
                        .flatMap(_ => showInterstitialAndButtonsAndRateUs());
                }
            }

            /// <summary>
            /// Returns a completed future whether or not the interstitial is shown, so the workflow
            /// always ends here.
            /// </summary>
            Future<Unit> showAdIfNotTest(bool testMode) {
                if (!testMode) showInterstitialAd();
                return Future<Unit>.successful(Unit.instance);
            }

            Future<Unit> showCompleteScreenWithCoins() {
                backing.coinPile.SetActive(true);
                return showCompleteScreen();
            }
            #endregion

            #endregion

            /// <summary>
            /// While an animation runs, back is reported as handled and the base handler is not
            /// called.
            /// </summary>
            public override bool handleBack() => particlesAnimating || base.handleBack();
            public override void onEnter() {
                base.onEnter();

                // Starts the chain that the most recent prepareForShowing stored, so
                // prepareForShowing has to run before each onEnter.
                workflow();
            }
        }

        /// <summary>
        /// Wraps the rolled result: the left side holds a car and the right side holds coins.
        /// </summary>
        public struct Winnings {
            public readonly Either<CarWinnings, CurrencyWinnings> value;

            public Winnings(Either<CarWinnings, CurrencyWinnings> value) {
                this.value = value;
            }
        }

        public struct CurrencyWinnings {
            readonly int amount;
            readonly int placeCoinMultiplier;

            /// <summary>
            /// With the one-argument constructor the multiplier is 1, so fullAmount equals the
            /// rolled amount.
            /// </summary>
            public int fullAmount => amount * placeCoinMultiplier;

            public CurrencyWinnings(int amount) {
                this.amount = amount;
                placeCoinMultiplier = 1;
            }

            public CurrencyWinnings(int amount, int multiplier, int denominator) {
                this.amount = amount;
                this.placeCoinMultiplier = multiplier;
                this.amount = Mathf.RoundToInt((float) amount / denominator);
            }
        }

        /// <summary>
        /// Holds the skin that is offered and unlocked on the car path.
        /// </summary>
        public struct CarWinnings {
            public readonly CarsSkinModel car;

            public CarWinnings(CarsSkinModel car) {
                this.car = car;
            }
        }
    }
}
