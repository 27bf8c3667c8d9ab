/*
 * Drives the startup screen. Once the device geocode is known, afterGeocoding builds the analytics
 * stack and optional pricing setup, then waits for the game start call. After that it installs a
 * controller cursor and either runs the consent and age gates or goes straight to initialization
 * with no age. The progress bar has three bands: 0 before any work, sceneLoadStart to sceneLoadEnd
 * while loadMain loads the main scene additively, and sceneLoadEnd to 1 for the remaining init
 * stages counted by loadProgress. Timing lines share one static stopwatch and a player-pref log
 * level. onBootup reports retention and bootup data, then saves session activity every 30 seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using AdvancedInspector;
using Assets.Code.Configuration;
using Assets.Code.Utils;
using Assets.Generated;
using Assets.modules.legal_gates;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Android;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.sweet_pricing;
using com.beltelor.LORVARELGame.utilities.packetzoom;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Assets.Code.Init {
  public partial class Loader : MonoBehaviour, IMB_Start, IMB_Awake, IMB_OnValidate {
    /// <summary>
    /// Load progress thresholds starting at 0.05 in steps of 0.05. loadMain sends one timing event
    /// per threshold, in order, as the scene load passes it.
    /// </summary>
    private static readonly ImmutableArray<float> eventsOnProgress =
      new FRange(0.05f, 1.0f).by(0.05f).ToImmutableArray();

    [SerializeField, NotNull] private RuntimeSceneRef mainScene;
    [SerializeField, NotNull] AgeGate ageGate;
    [SerializeField, NotNull] ConsentGate consentGate;
    [SerializeField, NotNull] GameObject logo;
    [SerializeField, NotNull] Slider slider;
    [SerializeField, NotNull] Canvas canvas;
    [SerializeField, NotNull] Image sliderFill;
    [SerializeField, NotNull] Text status;
    [SerializeField, NotNull] LoaderStyle loaderStyle;
    [SerializeField, NotNull] AudioListener loaderAudioListener;
    [SerializeField] Texts texts;
    /// <summary>
    /// Slider value where the scene load band begins; OnValidate keeps it no larger than
    /// sceneLoadEnd.
    /// </summary>
    [SerializeField, RangeValue(0,1)] float sceneLoadStart = 0.2f;
    /// <summary>
    /// Slider value where the scene load band ends and the remaining init stages take over, up to
    /// 1.
    /// </summary>
    [SerializeField, RangeValue(0,1)] float sceneLoadEnd = 0.7f;

    [SerializeField, NotNull]
    ControllerMouseCursor _controllerMouseCursor;

    [SerializeField] float
      waitForBackgroundFetchForCaching = 
        LORVARELGameLoader.DEFAULT_WAIT_FOR_BACKGROUND_FETCH_FOR_CACHING.seconds;
    
    [SerializeField] float
      waitForLocalGeocodingTimeout = 0.5f;
    /// <summary>
    /// Config fetch waits in seconds; configFetchMaxTime picks one depending on whether a cached
    /// config exists.
    /// </summary>
    [SerializeField] float
      waitForConfigsNotCachedS = LORVARELGameLoader.DEFAULT_WAIT_FOR_CONFIGS_NOT_CACHED.seconds;
    [SerializeField] float
      waitForConfigsCachedS = LORVARELGameLoader.DEFAULT_WAIT_FOR_CONFIGS_CACHED.seconds;

    ControllerMouseCursor.Init controllerMouseCursor;
    /// <summary>
    /// Two flags combined with a logical and in afterGeocoding: the controller cursor shows only
    /// while both are true, and startInit clears the loader flag once the gates are passed.
    /// </summary>
    readonly IRxRef<bool> controllerMouseCursorInLoader = RxRef.a(true);
    readonly IRxRef<bool> controllerMouseCursorInScreens = RxRef.a(true);
    IRxRef<Canvas> canvasRx;
    /// <summary>
    /// Static, so it is shared across instances; registerTime reports its elapsed milliseconds as
    /// the total time.
    /// </summary>
    static readonly Stopwatch total = new Stopwatch();

    void progressEvent(int percentage, Duration stageDuration) {
      registerTime($"Progress {percentage}%", stageDuration);
    }
    
    /// <summary>
    /// Level used for timing lines, stored in player prefs with DEBUG as the default; the debug
    /// console entries added in onBootup can switch it to DEBUG, INFO or WARN.
    /// </summary>
    static readonly LazyVal<PrefVal<Log.Level>> timingLogLevel = F.lazy(() =>
      PrefVal.player.custom(
        "Loader_timingLogLevel", Log.Level.DEBUG, Log.Level_.rw
      )
    );
    
    /// <summary>
    /// Logs a step with the total elapsed time and, unless stageStr replaces it, the stage duration
    /// in milliseconds. The message is only built when the logger would emit at the stored level.
    /// </summary>
    void registerTime(
      string stepName, Duration stageDuration, [CanBeNull] string stageStr = null
    ) {
      var sw = total.ElapsedMilliseconds;
      var timeSpan = new Duration((int) sw);
      var l = timingLogLevel.strict.value;
      if (Log.d.willLog(l)) {
        var stageStr_ = stageStr ?? $"stage={stageDuration.millis}ms";
        Log.d.log(l, $"[{nameof(Loader)} stopwatch] {stepName}: total={timeSpan.millis}ms {stageStr_}");
      }
    }

    /// <summary>
    /// The gates and the bar start hidden, so none of them shows while the game start call is still
    /// running.
    /// </summary>
    public void Awake() {
      consentGate.gameObject.SetActive(false);
      ageGate.gameObject.SetActive(false);
      slider.gameObject.SetActive(false);
    }

    /// <summary>
    /// Some only when generated data for it exists; the value is then whether the analytics segment
    /// is below half of int.MaxValue.
    /// </summary>
    static Option<bool> packetZoomUsed =>
      AppPartCodeGenerated.PacketZoom.map(_ =>
        LORVARELGameAnalytics.segment.value < int.MaxValue / 2
      );

    static LORVARELAnalyticsSettings analyticsSettings => LORVARELAnalyticsSettings.instance;
    
    void afterGeocoding(
      Option<GeocodeResult> deviceGeocoding, Scene loaderScene
    ) {
      var sweetPricingInitO = initSweetPricing(deviceGeocoding);
      // Promise and future pairs: the experiment name promise travels inside InitData, and the
      // screen data promise is handed to initialize. This lets analytics created now read values
      // that only exist later.
      var experimentNameF = Future<Option<string>>.async(out var experimentNameP);
      var screenDataF = Future<Fn<CurrentScreenInfo>>.async(out var screenDataP);
      // Until screenDataP is completed, analytics sees the Loader name with no extra detail;
      // afterwards it calls the supplied function on each read.
      Fn<CurrentScreenInfo> getCurrentScreenData = () => 
        screenDataF.value.fold(
          new CurrentScreenInfo(nameof(Loader), Option<string>.None), 
          fn => fn()
        );
      
      // With testing shortcuts on, a development stack is used, and its extra backend exists only
      // when the build has a custom URL. Otherwise the normal stack is built, which also takes the
      // analytics settings.
      var analytics =
        TestingShortcuts.enabled
          ? (LORVARELAnalytics) new LORVARELAnalyticsStackDevel(
            GeneratedBuildInfo.customCrunchyUrl.map(_ => LORVARELGameAnalytics.crunchy(
              deviceGeocoding, experimentNameF, getCurrentScreenData
            )),
            Log.@default
          )
          : LORVARELGameAnalytics.stack(
            deviceGeocoding, experimentNameF, analyticsSettings, Log.@default, getCurrentScreenData
          );
      
      var initData = new InitData(
        deviceGeocoding, analytics, experimentNameP, sweetPricingInitO
      );
      // Only Android builds load the explanations; a failed load is logged against this object and
      // yields None instead of stopping startup.
      var androidPermissionAskerExplanationsO =
        GeneratedBuildInfo.buildTargetAndroid
          ? AndroidPermissionAskerExplanations
            .loadFromResource().getOrLog(
              "Can't load android permission explanations!", this    
            )
          : Option<AndroidPermissionAskerExplanations>.None;

      // Everything below runs only after the game start call completes.
      LORVARELGame.gameStart(analytics, androidPermissionAskerExplanationsO)
        .onComplete(_ => {
          canvasRx = new RxRef<Canvas>(canvas);
          controllerMouseCursor = new ControllerMouseCursor.Init(
            _controllerMouseCursor, canvasRx, (int)unity_setting_handles.SortingLayers.Foreground
          );
          // The cursor is enabled only while both flags are true; for example, it turns off as
          // soon as startInit clears the loader flag.
          controllerMouseCursorInLoader.zip(
            controllerMouseCursorInScreens, F.and2
          ).subscribe(gameObject, enabled =>
            controllerMouseCursor.enabled.value = enabled
          );
          
          logo.SetActive(false);

          void initializeAct(Option<Age> age) => ASync.StartCoroutine(initialize(
            initData, age, screenDataP, loaderScene
          ));

          // Three paths. The variant named here goes straight to initialize with no age, and so do
          // builds without that part. Otherwise the consent gate and age gate run first and
          // startInit receives the date of birth.
          var gameVariantNameO = GeneratedBuildInfo.gameVariantName;
          if (gameVariantNameO.exists("kidsplace"))
            initializeAct(Option<Age>.None);
          else if (Parts.tlpgame_ads)
            LegalGatesInitProcess.startConsentGate(consentGate, ageGate, analytics)
              .onComplete(bornOn => startInit(analytics, bornOn, initializeAct));
          else initializeAct(Option<Age>.None);
          
          loaderStyle.loadingBarStyle.applyStyle(sliderFill);
        });
    }

    /// <summary>
    /// Returns None when the build carries no generated pricing data. Otherwise the device model is
    /// always attached, and the country only when geocoding produced a code.
    /// </summary>
    Option<SweetPricingInit> initSweetPricing(
      Option<GeocodeResult> deviceGeocoding
    ) {
      return AppPartCodeGenerated.SweetPricing.map(data =>
        new SweetPricingInit(
          SweetPricing.create(
            Log.@default, data.appKey,
            new Dictionary<string, string> { { "device_model", SystemInfo.deviceModel } }
              .addOptAnd("country", deviceGeocoding.map(_ => _.countryCode))),
          data.storeId)
      );
    }
    
    /// <summary>
    /// Initializes the Android SDK only when a generated app id and key exist; that SDK's debug
    /// logs are enabled only when this logger is at debug level.
    /// </summary>
    void initPacketZoom() {
      var pzBakedDataO = AppPartCodeGenerated.PacketZoom;
      if (pzBakedDataO.isSome) {
        var pzBakedData = pzBakedDataO.get;
        if (Log.d.isDebug()) {
          Log.d.debug($"{nameof(PZAndroid)}: enabling debug logs");
          PZAndroid.EnableDebugLogs();
          Log.d.debug($"Initializing {nameof(PZAndroid)}");
        }
        PZAndroid.Init(pzBakedData.appId, pzBakedData.apiKey);
      }
      else {
        if (Log.d.isDebug())
          Log.d.debug(
          $"Not initializing {nameof(PZAndroid)} - app id/key not specified.");
      }
    }

    /// <summary>
    /// Continues the gate path: hides the loader cursor, turns the date of birth into an age, and
    /// passes that age both to data monetization setup and to initialize.
    /// </summary>
    void startInit(
      LORVARELAnalytics analytics, DateTime dateOfBirth, Act<Option<Age>> initialize
    ) {
      if (Log.d.isDebug()) Log.d.debug($"[{nameof(Loader)}] Starting init");
      controllerMouseCursorInLoader.value = false;
      // If the age calculation fails, an age of 0 is used instead.
      var age = Age.calculate(dateOfBirth, DateTime.Now).rightValue
        .getOrElse(new Age(0));
      
      LORVARELGameDataMonetization.init(Settings.userAllowsDataCollection.value,
        new DataCollectionAllowedByLaw(age.some()),
        dateOfBirth,
        Option<Gender>.None,
        analytics,
        LORVARELGameAnalytics.androidAdvertisingIdClientInfo);
      
      if (Log.d.isDebug()) Log.d.debug($"Player age: {age}");
      initialize(age.some());
    }

    /// <summary>
    /// Widths of the two bar bands; with the defaults 0.2 and 0.7 they are 0.5 and 0.3.
    /// </summary>
    float sceneLoadRange => sceneLoadEnd - sceneLoadStart;
    float restLoadRange => 1.0f - sceneLoadEnd;
    
    /// <summary>
    /// Maps scene load progress p from 0..1 into the scene band; for example, p = 0.5 gives 0.2 +
    /// 0.5 * 0.5 = 0.45.
    /// </summary>
    void sceneLoadProgress(float p) {
      slider.value = sceneLoadStart + ( p * sceneLoadRange);
    }

    /// <summary>
    /// Number of times loadProgress has run; each call reads it and then increments it.
    /// </summary>
    uint currentStep;
    /// <summary>
    /// One step per InitStageName value; this is the denominator for the last band.
    /// </summary>
    static readonly int REST_TOTAL_STEPS = 
      Enum.GetValues(typeof(InitStageName)).Length;
    
    /// <summary>
    /// Updates the status text, keeping the previous text when given None, and places the bar by
    /// step. Step 0 puts it at 0, and step k puts it at sceneLoadEnd + (k - 1) / REST_TOTAL_STEPS *
    /// restLoadRange. For example, with 5 stages and the defaults, step 3 gives 0.7 + 2 / 5 * 0.3 =
    /// 0.82.
    /// </summary>
    void loadProgress(Option<string> statusText) {
      var step = currentStep;
      status.text = statusText | status.text;
      // The zero check also keeps step - 1 from wrapping, since step is unsigned.
      slider.value = step == 0 
        ? 0 
        : sceneLoadEnd + ((float) (step - 1) / REST_TOTAL_STEPS * restLoadRange);
      
      if (Log.d.isDebug()) Log.d.debug($"[{nameof(Loader)} {nameof(loadProgress)}] " +
        $"step={step} slider={slider.value} {statusText}");
      currentStep++;
    }

    /// <summary>
    /// Cached configs get waitForConfigsCachedS, otherwise waitForConfigsNotCachedS, both in
    /// seconds.
    /// </summary>
    Duration configFetchMaxTime(bool hasCached) => 
      Duration.fromSeconds(hasCached ? waitForConfigsCachedS : waitForConfigsNotCachedS);

    static A unknownFlavor<A>() => F.throws<A>(new ArgumentException(
      $"Unknown game flavor: {FKRsGeneratedBuildInfo.flavor}"
    ));
    
    /// <summary>
    /// Reports retention and bootup from the previous session data before replacing it, then keeps
    /// saving the current session.
    /// </summary>
    static void onBootup(
      LORVARELAnalytics analytics, Option<Age> playerAge
    ) {
      var lastSessionDataPV = PrefVal.player.custom<Option<LastSessionData>>(
        "last-session-data", Option<LastSessionData>.None, 
        SerializedRW.opt(LastSessionData.serializedRW), 
        throwOnDeserializeErrorForTestingPurposes: true 
      );
      // Falls back to the current time when no stored value exists.
      var firstBootUpTime = PrefVal.player.dateTime("first-bootup-date", DateTime.Now,
        throwOnDeserializeErrorForTestingPurposes: true);

      // Adds entries each time the debug console is shown, including three that set the timing log
      // level.
      DConsole.instance.onShow += dc => {
        var reg = dc.registrarFor(nameof(Loader));
        reg.register($"lastSessionDataPV", () => lastSessionDataPV);
        reg.register($"firstBootUpTime", () => firstBootUpTime);
        reg.register("CIBuildInfo", () => GeneratedBuildInfo.ci);
        reg.register(
          "Sprite Packer Build Texture Override", () => 
            SpritePackerBuildSettings.textureOverride
        );

        var levels = new[] {
          Log.Level.DEBUG, Log.Level.INFO, Log.Level.WARN, 
        };

        foreach (var level in levels)
          reg.register(
            $"timing log level = {level}", () =>
              timingLogLevel.strict.value = level
          );
      };

      // Retention gets the first bootup time and the previous session's last bootup, which is None
      // when nothing was stored.
      analytics.report(new AE_Retention(firstBootUpTime.value,
        lastSessionDataPV.value.map(d => d.lastBootup))
      );
      
      global::Code.Utils.TextureSize.registerTextureConsole();
      analytics.report(new AE_Bootup(
        lastSessionDataPV.value,
        playerAge,
        Option<Gender>.None
      ));

      // Starts from the stored session data, or a fresh one when none was stored, with the bootup
      // time set to now.
      var lastSessionData = lastSessionDataPV.value
        .getOrElse(() => LastSessionData.now)
        .withLastBootup(DateTime.Now);
      
      // Every 30 seconds the last activity time is refreshed and written back to prefs, so the
      // next bootup can read when this session was last active.
      ASync.EveryXSeconds(30.0f, () => {
        lastSessionData = lastSessionData.withLastActivity(DateTime.Now);
        if (Log.d.isDebug())
          Log.d.debug($"Setting last session data to: {lastSessionData}");
        lastSessionDataPV.value =lastSessionData.some();
        return true;
      });
    }

    /// <summary>
    /// Picks the config version by flavor: one tag for Advanced, none for ZombieMoto, and
    /// another tag for every other flavor.
    /// </summary>
    static Option<CfgVersionData> gameCfgVer {
      get {
        switch (FKRsGeneratedBuildInfo.flavor) {
          case GameFlavor.Advanced:
            return new CfgVersionData(
              new CfgVer("advanced-2"), AdvancedMotoGameConfig.subversion
            ).some();
          case GameFlavor.ZombieMoto:
            return Option<CfgVersionData>.None;
          default:
            return new CfgVersionData(
              new CfgVer("fkrs-4"), FKRsGameConfig.subversion
            ).some();
        }
      }
    }

    /// <summary>
    /// Changes the shader on the shared default UI material, which affects every UI graphic that
    /// uses that material.
    /// </summary>
    static void setOptimizedDefaultUIShader(Shader shader) =>
      Graphic.defaultGraphicMaterial.shader = shader;

    /// <summary>
    /// Loads the main scene additively, so the loader scene stays open. Meanwhile it moves the bar
    /// through the scene band and logs timing events.
    /// </summary>
    IEnumerator loadMain() {
      status.text = texts.loadingMainScene;
      // Waits one frame so the new status text is drawn before loading begins.
      yield return null;

      var startTime = Time.realtimeSinceStartup;
      Duration timeSinceStart() => Duration.fromSeconds(Time.realtimeSinceStartup - startTime);

      progressEvent(0, timeSinceStart());
      var loadOperation = SceneManager.LoadSceneAsync(
        (string) mainScene.sceneName, LoadSceneMode.Additive
      );
      var progressEventIdx = 0;
      // The inner loop catches up when progress jumps past several thresholds in one frame; for
      // example, going from 0.12 to 0.33 sends 15, 20, 25 and 30 percent.
      while (!loadOperation.isDone) {
        while (
          progressEventIdx < eventsOnProgress.Length 
          && loadOperation.progress >= eventsOnProgress[progressEventIdx]
        ) {
          progressEvent(
            Mathf.RoundToInt(eventsOnProgress[progressEventIdx] * 100f), timeSinceStart()
          );
          progressEventIdx++;
        }
        sceneLoadProgress(loadOperation.progress);
        yield return null;
      }
      // Sent after isDone, whichever thresholds were passed.
      progressEvent(100, timeSinceStart());
    }

    /// <summary>
    /// Wraps the miscellaneous init of the main scene's objects in start and finish reports for the
    /// MiscInit stage, waiting one frame after the start.
    /// </summary>
    static IEnumerator mainLoaded(Main main, StageReporting<InitStageName> stageReporting) {
      stageReporting.start(InitStageName.MiscInit);
      yield return null;
      WaterSplash.init(main.splashGo, main.smokeGo);
      AudioPlayer.init(new AudioPlayer(main.audioBinding));
      main.rateUs.init();
      initGiftiz();
      stageReporting.finish(InitStageName.MiscInit);
    }

    /// <summary>
    /// Returns the text of the first stageTexts entry for the stage, or None when there is none,
    /// which leaves the status text unchanged in loadProgress.
    /// </summary>
    Option<string> stageNameToText(InitStageName stageName) =>
      texts.stageTexts.collectFirst(t => (t.stage == stageName).opt(t.text));

    static void initGiftiz() {}

    /// <summary>
    /// Keeps sceneLoadStart no larger than sceneLoadEnd after inspector edits.
    /// </summary>
    public void OnValidate() {
      sceneLoadStart = Math.Min(sceneLoadStart, sceneLoadEnd);
      sceneLoadEnd = Math.Max(sceneLoadStart, sceneLoadEnd);
    }

    /// <summary>
    /// Bundles the values that afterGeocoding builds and initialize needs.
    /// </summary>
    struct InitData : IEquatable<InitData> {
      public readonly Option<GeocodeResult> deviceGeocoding;
      public readonly LORVARELAnalytics analytics;
      public readonly Promise<Option<string>> experimentNameP;
      public readonly Option<SweetPricingInit> sweetPricing;

      public InitData(
        Option<GeocodeResult> deviceGeocoding, LORVARELAnalytics analytics, 
        Promise<Option<string>> experimentNameP, Option<SweetPricingInit> sweetPricing
      ) {
        this.deviceGeocoding = deviceGeocoding;
        this.analytics = analytics;
        this.experimentNameP = experimentNameP;
        this.sweetPricing = sweetPricing;
      }

      public override string ToString() =>
        $"InitData(deviceGeocoding: {deviceGeocoding}, analytics: {analytics}, " +
        $"experimentNameP: {experimentNameP}, sweetPricing: {sweetPricing})";

      /// <summary>
      /// Combines the field hashes with the multiplier 397, counting null references as 0.
      /// </summary>
      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          hashCode = (hashCode * 397) ^ deviceGeocoding.GetHashCode();
          hashCode = (hashCode * 397) ^ (analytics == null ? 0 : analytics.GetHashCode());
          hashCode = (hashCode * 397) ^ (experimentNameP == null ? 0 : experimentNameP.GetHashCode());
          hashCode = (hashCode * 397) ^ sweetPricing.GetHashCode();
          return hashCode;
        }
      }

      public bool Equals(InitData other) =>
        deviceGeocoding.Equals(other.deviceGeocoding)
        && analytics.Equals(other.analytics)
        && experimentNameP.Equals(other.experimentNameP)
        && sweetPricing.Equals(other.sweetPricing);

      public override bool Equals(object obj) {
        if (obj == null) return false;
        return obj is InitData data && Equals(data);
      }

      public static bool operator ==(InitData left, InitData right) => left.Equals(right);
      public static bool operator !=(InitData left, InitData right) => !left.Equals(right);
    }

    struct CfgVersionData {
      public readonly CfgVer version;
      public readonly CfgSubVer subversion;

      public CfgVersionData(CfgVer version, CfgSubVer subversion) {
        this.version = version;
        this.subversion = subversion;
      }
    }

    [Serializable]
    struct InitStageText {
      public InitStageName stage;
      public string text;
    }

    /// <summary>
    /// Strings set in the inspector; loadMain shows loadingMainScene, and stageNameToText reads
    /// stageTexts.
    /// </summary>
    [Serializable]
    struct Texts {
      public InitStageText[] stageTexts;
      public string startInitialization;
      public string loadingMainScene;
      public string loaded;
    }
  }
}
