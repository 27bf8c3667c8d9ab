/*
 * Schedules local notifications for daily rewards, world unlocks and car-unlock readiness. Each
 * public schedule method builds user data tagged with a source and an intent, picks a send time,
 * and goes through scheduleNotificationWithDebug. That method either adds up to an hour of random
 * delay to the time or, when a per-kind player pref override is set, schedules that many seconds
 * from now instead. scheduleNotification turns the absolute time into a delay from DateTime.Now,
 * logs it, hands it to ILocalNotifications and reports an analytics event. The static constructor
 * adds interval override controls for daily rewards and world unlock to the debug console.
 */
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.LocalNotifications;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Init.LocalNotification {
  /// <summary>
  /// Utility class for scheduling local notifications around rewards.
  /// </summary>
  public static class LocalNotificationScheduler {
    // this is the time when we want to notify our users at the earliest
    private const int START_HOUR_WORLD_UNLOCK = 9;
    /// <summary>
    /// Hours are on the 24-hour clock of the passed DateTime, so daily reward notifications start
    /// at 18:00 and world unlock ones at 09:00.
    /// </summary>
    private const int START_HOUR_DAILY_REWARD = 18;

    /// <summary>
    /// Every notification scheduled here carries this source pair, which is what
    /// checkUserDataIsLocalNotification looks for.
    /// </summary>
    private const string UD_SOURCE_KEY = "source", UD_SOURCE_VALUE = "local_notification";
    /// <summary>
    /// The intent value tells which kind of reward the notification was scheduled for.
    /// </summary>
    private const string UD_INTENT_KEY = "intent";
    private const string UD_INTENT_VALUE_DAILYREWARDS = "daily_rewards";
    private const string UD_INTENT_VALUE_WORLDUNLOCK = "world_unlock";
    private const string UD_INTENT_VALUE_CARUNLOCKREADY = "car_unlock_ready";

    /// <summary>
    /// These ids are passed both to the notification system and to the analytics event, one per
    /// notification kind.
    /// </summary>
    public static readonly LocalNotificationId
      DAILY_REWARD = new LocalNotificationId(2), WORLD_UNLOCK = new LocalNotificationId(3),
      CAR_UNLOCK = new LocalNotificationId(4);

    /// <summary>
    /// Each pref is created on first use of .strict, is stored per player under its key, and
    /// defaults to None, meaning no override.
    /// </summary>
    private static readonly LazyVal<PrefVal<Option<Duration>>>
      devLocalNotificationScheduleIntervalDailyRewards = F.lazy(
        () => localNotificationDuration(
          "MainControllerFKRs_devLocalNotificationScheduleMinuteIntervalDailyRewards"
        )
      ),
      devLocalNotificationScheduleIntervalWorldUnlock = F.lazy(
        () => localNotificationDuration(
          "MainControllerFKRs_devLocalNotificationScheduleMinuteIntervalWorldUnlock"
        )
      ),
      devLocalNotificationScheduleIntervalCarUnlockReady = F.lazy(
        () => localNotificationDuration(
          "MainControllerFKRs_devLocalNotificationScheduleIntervalCarUnlockReady"
        )
      );

    /// <summary>
    /// One serializer for optional durations, shared by all three override prefs.
    /// </summary>
    private static readonly IPrefValueRW<Option<Duration>>
      rw = PrefValRW.opt(Duration.serializedRW);

    /// <summary>
    /// A missing source key and a different source value both give false.
    /// </summary>
    public static bool checkUserDataIsLocalNotification(
      IDictionary<string, string> userData
    ) => userData.get(UD_SOURCE_KEY).exists(UD_SOURCE_VALUE);

    /// <summary>
    /// The registrations run inside onShow, so they are added each time the console is shown, not
    /// once.
    /// </summary>
    static LocalNotificationScheduler() {
      DConsole.instance.onShow += dc => {
        // The preset values are 5 to 20 seconds; choosing one makes the next daily reward
        // notification fire that many seconds after scheduling.
        dc.registrarFor("Daily Rewards Notifications").registerNumericOpt(
          "Interval override", devLocalNotificationScheduleIntervalDailyRewards.strict,
          Duration.fromSeconds(-1), Duration.numeric,
          ImmutableList.Create(
            DurationExts.seconds(5), DurationExts.seconds(10),
            DurationExts.seconds(15), DurationExts.seconds(20)
          )
        );
        dc.registrarFor("World Unlock Notifications").registerNumericOpt(
          "Interval override", devLocalNotificationScheduleIntervalWorldUnlock.strict,
          Duration.fromSeconds(-1), Duration.numeric,
          ImmutableList.Create(
            DurationExts.seconds(5), DurationExts.seconds(10),
            DurationExts.seconds(15), DurationExts.seconds(20)
          )
        );
      };
    }

    /// <summary>
    /// Defaults to None, so without a stored value the normal reward-based time is used.
    /// </summary>
    private static PrefVal<Option<Duration>> localNotificationDuration(string key) =>
      PrefVal.player.create(key, F.none<Duration>(), rw);

    /// <summary>
    /// If the reward becomes available before startHour, the notification range starts
    /// at startHour on that day; otherwise it starts at startHour daysToSkip days later.
    /// - we never want the notifications to arrive before the time when we think the reward will be available
    /// </summary>
    public static DateTime localNotificationRangeStart(
      DateTime rewardAvailableAt, int startHour, int daysToSkip
    ) {
      // Example with startHour 18 and daysToSkip 1: a reward at 14:30 gives 18:00 that day, and a
      // reward at 19:00 gives 18:00 the next day.
      var rangeStart = rewardAvailableAt.Date;
      // The check is >=, so a reward at exactly 18:05 with startHour 18 also moves to the next
      // day.
      if (rewardAvailableAt.Hour >= startHour) rangeStart = rangeStart.AddDays(daysToSkip);
      return rangeStart.AddHours(startHour);
    }


    /// <summary>
    /// Schedules a local notification about a world unlock.
    /// </summary>
    public static void scheduleUnlockWorldNotification(
      ILocalNotifications notifications, DateTime nextRewardAvailableAt,
      NotificationTexts texts, ILog log, LORVARELAnalytics analytics
    ) {
      // The intent here is world_unlock, read back from the notification's user data.
      var userData = prepUserData(UD_INTENT_VALUE_WORLDUNLOCK);
      // The range start is 09:00, moved one day later when the world unlocks at or after 09:00.
      scheduleNotificationWithDebug(
        devLocalNotificationScheduleIntervalWorldUnlock.strict,
        localNotificationRangeStart(nextRewardAvailableAt, START_HOUR_WORLD_UNLOCK, 1),
        notifications, texts, log, analytics, userData, WORLD_UNLOCK
      );
    }

    public static void scheduleDailyRewardNotification(
      ILocalNotifications notifications, DateTime nextRewardAvailableAt,
      NotificationTexts texts, ILog log, LORVARELAnalytics analytics
    ) {
      // The intent here is daily_rewards.
      var userData = prepUserData(UD_INTENT_VALUE_DAILYREWARDS);
      scheduleNotificationWithDebug(
        devLocalNotificationScheduleIntervalDailyRewards.strict,
        localNotificationRangeStart(nextRewardAvailableAt, START_HOUR_DAILY_REWARD, 1), // always one day
        notifications, texts, log, analytics, userData, DAILY_REWARD
      );
    }

    /// <summary>
    /// Unlike the other two kinds, the availability time is used as is, with no alignment to a
    /// start hour; the random delay still applies.
    /// </summary>
    public static void scheduleCarUnlockReadyNotification(
      ILocalNotifications notifications, DateTime nextRewardAvailableAt,
      NotificationTexts texts, ILog log, LORVARELAnalytics analytics
    ) {
      // The intent here is car_unlock_ready.
      var userData = prepUserData(UD_INTENT_VALUE_CARUNLOCKREADY);
      scheduleNotificationWithDebug(
        devLocalNotificationScheduleIntervalCarUnlockReady.strict,
        nextRewardAvailableAt,
        notifications, texts, log, analytics, userData, CAR_UNLOCK
      );
    }

    private static void scheduleNotificationWithDebug(
      PrefVal<Option<Duration>> debugPrefValue, DateTime notifyAt,
      ILocalNotifications notifications, NotificationTexts texts, ILog log,
      LORVARELAnalytics analytics, IDictionary<string, string> userData, LocalNotificationId id
    ) {
      // The value is read at each call, so a console change affects the next scheduling without a
      // restart.
      var customTime = debugPrefValue.value;
      // With no override, notifyAt gets a random 0 to 3600 seconds added; with an override,
      // notifyAt is ignored and the time becomes DateTime.Now plus the override.
      var scheduleAt = customTime.fold(
        () => 
          notifyAt.AddSeconds(
            // This is used to not spam users in the same time frame,
            // with local notifications (user does not have to be playing The Game)
            UnityEngine.Random.Range(0f, DurationExts.hour(1).seconds)
          ),
        duration => DateTime.Now.AddSeconds(duration.seconds)
      );

      // Both branches end here with an absolute local time.
      scheduleNotification(notifications, scheduleAt, texts, log, analytics, userData, id);
    }

    public static void scheduleNotification(
      ILocalNotifications notifications, DateTime scheduleAt, NotificationTexts texts, ILog log,
      LORVARELAnalytics analytics, IDictionary<string, string> userData, LocalNotificationId id
    ) {
      // The delay is measured from DateTime.Now, so scheduleAt is expected to be in local time
      // too.
      var timeUntilNotification = new Duration(scheduleAt - DateTime.Now);
      // The debug string, including the user data dump, is only built when debug logging is on.
      if (log.isDebug()) log.debug(
        $"Scheduling local notification ({id}), {texts} at " +
        $"{scheduleAt} ({timeUntilNotification} from now), {nameof(userData)}=" +
        $"{userData.asDebugString()}"
      );
      // The notification gets the given texts, the id as its identifier and the user data so its
      // intent can be read back later.
      notifications.schedule(
        timeUntilNotification, new NotificationBasicParams(
          texts.title, texts.text, id.some(), userData,
          F.none<string>()
        )
      );
      // Analytics receives the absolute time rather than the delay.
      analytics.report(new AE_LocalNotificationScheduled(id, scheduleAt, userData));
    }

    /// <summary>
    /// A new dictionary is built on each call, holding the source pair and the given intent.
    /// </summary>
    private static Dictionary<string, string> prepUserData(string intent) => F.dict(
      F.t(UD_SOURCE_KEY, UD_SOURCE_VALUE), F.t(UD_INTENT_KEY, intent)
    );
  }
}
