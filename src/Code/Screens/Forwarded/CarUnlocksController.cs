/*
 * Runs the timed cooldown between car unlocks. The next availability time and the unlock count
 * persist in player prefs, and the price comes from config as a function of the remaining time.
 * Each change to the availability time cancels the single reminder notification and schedules it
 * again. carUnlocked bumps the count and restarts the cooldown, and Dispose detaches the debug
 * console handler.
 */
using System;
using System.Linq;
using Assets.Code.Configuration;
using Assets.Code.Init.LocalNotification;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.LocalNotifications;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;

namespace Code.Screens.Forwarded {
    public class CarUnlocksController : IDisposable {
        private readonly Func<bool> areThereLockedCars;
        private readonly ILocalNotifications notifications;
        /// <summary>
        /// Owns the notification subscription and the console unsubscription; disposing it tears
        /// both down.
        /// </summary>
        private readonly DisposableTracker tracker = new DisposableTracker();

        private readonly IRxRef<DateTime> _carAvailableAt;
        private readonly IRxRef<int> _unlockedCarTimes;
        public IRxVal<DateTime> carAvailableAt => _carAvailableAt;
        public IRxVal<int> unlockedCarTimes => _unlockedCarTimes;

        public readonly NewCarUnlockingModelCfg config;
        /// <summary>
        /// Recomputed on every read, so the price follows the clock without any timer.
        /// </summary>
        public int currentPrice => config.carUnlockPrice(remainingUnlockTime);
        public Duration remainingUnlockTime => (_carAvailableAt.value - DateTime.Now).toDuration();
        private DateTime nextUnlockTime => DateTime.Now + config.carUnlockCooldown;

        public CarUnlocksController(
            NewCarUnlockingModelCfg config, Func<bool> areThereLockedCars,
            ILocalNotifications notifications, LORVARELAnalytics analytics
        ) {
            this.notifications = notifications;
            this.config = config;
            this.areThereLockedCars = areThereLockedCars;

            // When no saved value exists, the first cooldown starts from the moment this
            // controller is built.
            _carAvailableAt = PrefVal.player.dateTime("car-unlock-cooldown", nextUnlockTime, true);
            var _unlockedCarTimesPref = PrefVal.player.integer("unlocked-car-times", 0, true);
            _unlockedCarTimes = _unlockedCarTimesPref;

            _carAvailableAt.subscribe(tracker, availableAt => {
                // Always cancel then schedule to be sure there is only 1 notification.
                notifications.cancelNotification(LocalNotificationScheduler.CAR_UNLOCK);
                // A time at or before now means a car is already available, so only the
                // cancellation runs and no reminder is left pending.
                if (availableAt > DateTime.Now) {
                    if (areThereLockedCars() && Assets.Code.Settings.localNotificationsEnabled.value) {
                        LocalNotificationScheduler.scheduleCarUnlockReadyNotification(
                            notifications, availableAt,
                            new NotificationTexts(
                                "Car ready to be unlocked!",
                                "Click here to open the game and unlock your new car!"
                            ),
                            Log.@default, analytics
                        );
                    }
                }
            });

            // The handler is kept in a local so that the tracked subscription below can remove the
            // same delegate.
            DConsole.OnShow onShow = dc => onDConsoleShow(dc, _unlockedCarTimesPref);
            DConsole.instance.onShow += onShow;

            tracker.track(new Subscription(() => {
                if (Log.d.isDebug()) Log.d.debug($"Unsubscribing from handlers: {this}");
                DConsole.instance.onShow -= onShow;
            }));
        }

        /// <summary>
        /// nextUnlockTime is read at call time, so the cooldown restarts from now, and writing the
        /// value also triggers the notification handler above.
        /// </summary>
        private void resetTimer() => _carAvailableAt.value = nextUnlockTime;

        /// <summary>
        /// Setting the time to now makes the handler cancel the reminder without scheduling a new
        /// one.
        /// </summary>
        public void setTimerToZero() => _carAvailableAt.value = DateTime.Now;

        public void carUnlocked() {
            _unlockedCarTimes.value++;
            resetTimer();
        }

        public void checkIfThereAreCarsAvailable() {
            if (!areThereLockedCars()) notifications.cancelNotification(LocalNotificationScheduler.CAR_UNLOCK);
        }

        /// <summary>
        /// Runs each time the console is shown and registers the three commands under the
        /// CarSelectScreen group; the pref object is passed in so the zero command writes the
        /// stored count directly.
        /// </summary>
        private void onDConsoleShow(DConsole dc, PrefVal<int> unlockedCarTimes) {
            var screenC = dc.registrarFor("CarSelectScreen");
            screenC.register("resetCarCooldownTimer", resetTimer);
            screenC.register("skipCarCooldownTime", setTimerToZero);
            screenC.register("unlockedCarTimes = 0", () => unlockedCarTimes.value = 0);
        }

        public void Dispose() => tracker.Dispose();
    }
}
