// Stand-in for the maker's game framework (com.beltelor.LORVARELGame): the game object, data collection rules and settings.
using System;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Android;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Utilities;

namespace com.beltelor.LORVARELGame {
  public class LORVARELGame {
    public readonly LORVARELAnalytics analytics;
    public readonly Future<LORVARELConfig> lorvarelConfig;

    public LORVARELGame(
      bool isCrashTrackingEnabled, Future<LORVARELConfig> lorvarelConfig, LORVARELAnalytics analytics,
      LORVARELAnalyticsSettings analyticsSettings, Option<ITiming> iTiming, int hintingServiceCacheSize
    ) {
      this.lorvarelConfig = lorvarelConfig;
      this.analytics = analytics;
    }

    public static Future<Unit> gameStart(
      LORVARELAnalytics analytics, Option<AndroidPermissionAskerExplanations> explanations
    ) => Future.successful(F.unit);
  }

  public class DataCollectionAllowedByLaw {
    public readonly Option<Age> age;
    public DataCollectionAllowedByLaw(Option<Age> age) { this.age = age; }

    public bool canMonetize13Plus => age.fold(false, a => a.years >= 13);
    public override string ToString() => $"DataCollectionAllowedByLaw({age})";
  }

  public static class LORVARELGameDataMonetization {
    public static void init(
      bool userAllows, DataCollectionAllowedByLaw byLaw, DateTime bornOn, Option<Gender> gender,
      LORVARELAnalytics analytics, Option<string> advertisingId
    ) => UnityEngine.Debug.Log($"[data monetization] user allows: {userAllows}, {byLaw}: nothing is sent");
  }

  public static class TLPGameAnalytics {
    // Decided once a session: a reset of the player starts a new one.
    static bool? first;
    public static bool firstSession => first ??= isFirst();
    static TLPGameAnalytics() { UnityEngine.Host.onReset += () => first = null; }

    static bool isFirst() {
      const string key = "tlp-game-first-session";
      var first = !UnityEngine.PlayerPrefs.HasKey(key);
      UnityEngine.PlayerPrefs.SetInt(key, 1);
      return first;
    }
  }

  public static class LORVARELSettings {
    public static Option<string> currentScreen = Option<string>.None;
  }
}
