/*
 * Gathers the dependencies the main controller is built from into two immutable argument classes.
 * MainControllerInitArgs holds screen bindings, purchase, ad, analytics and config subsystems, and
 * nests a MainControllerCommonArgs with scene objects, cameras, audio and promises. Its
 * somethingEverPurchased property reads straight through that nested object. Every field is
 * readonly and set once by a constructor, so a built instance never changes. In both classes,
 * Equals(object) and the == and != operators reach a typed comparison through a reference check, a
 * type test and object.Equals; the init args also compare and hash all their fields.
 */
using System;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Cars.assets;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Screens;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Utils;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELGame.tlpiab.subscriptions;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using GameConfigCommon = Assets.Code.Configuration.GameConfigCommon;
using UnityEngine;
using Unit = com.beltelor.LORVARELLib.Functional.Unit;
using Object = UnityEngine.Object;

namespace Assets.Code.Init {
  /// <summary>
  /// All twenty fields are readonly and assigned only in the constructor, and ToString, GetHashCode
  /// and Equals each cover all twenty. A new field must be added to all four, or instances that
  /// differ only in that field will compare equal and hash alike.
  /// </summary>
  public class MainControllerInitArgs : IEquatable<MainControllerInitArgs> {
    public readonly ScreensBinding screens;
    /// <summary>
    /// Option instead of null marks this subsystem as possibly absent; GetHashCode and Equals call
    /// the Option's own methods on it rather than testing it for null.
    /// </summary>
    public readonly Option<ITLPIAB> iab;
    public readonly RateUs rateUs;
    public readonly RectTransform additionalButtonsPanel;
    public readonly OfferwallButtonPositions offerwall;
    public readonly UnlockedFeatures unlockedFeatures;

    public readonly LORVARELAnalytics analytics;
    public readonly IDelayedInitSubsystem<LORVARELAds> ads;
    public readonly IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig;
    public readonly GameConfigCommon gameConfigCommon;

    /// <summary>
    /// Held as a LazyVal, so the DialogFactory is reached through that wrapper rather than stored
    /// as a ready instance.
    /// </summary>
    public readonly LazyVal<DialogFactory> dialogFactory;

    /// <summary>
    /// A Future of Unit carries no meaningful value, so only its completion matters to code that
    /// waits on it.
    /// </summary>
    public readonly Future<Unit> noAdsDisabled;
    public readonly IDelayedInitSubsystem<TLPXPromoStatefulConfig> lorvarelXPromoConfig;

    public readonly Audio coinCollectSound;

    public readonly Subject<ScreenEvent> eventStream;

    public readonly MainControllerCommonArgs commonArgs;

    /// <summary>
    /// Not stored: each access reads through commonArgs, so it throws if commonArgs is null.
    /// ToString, GetHashCode and Equals leave it out.
    /// </summary>
    public IRxVal<bool> somethingEverPurchased => commonArgs.modelsInitPart.somethingEverPurchased;

    public readonly ScreenController.IgnoreBackClicks ignoreBackPresses;
    public readonly Option<GreedyGamePromotion.Init> ggPromotion;

    public readonly LoadingCoverBinding loadingCoverBinding;
    public readonly Option<ISubscriptionHandler> subscriptions;

    /// <summary>
    /// Copies each argument into its matching field without validation. A null reference is
    /// accepted; GetHashCode later counts it as 0 and Equals treats it as equal to another null.
    /// </summary>
    public MainControllerInitArgs(ScreensBinding screens, Option<ITLPIAB> iab, RateUs rateUs, RectTransform additionalButtonsPanel, OfferwallButtonPositions offerwall, UnlockedFeatures unlockedFeatures, LORVARELAnalytics analytics, IDelayedInitSubsystem<LORVARELAds> ads, IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig, GameConfigCommon gameConfigCommon, LazyVal<DialogFactory> dialogFactory, Future<Unit> noAdsDisabled, IDelayedInitSubsystem<TLPXPromoStatefulConfig> lorvarelXPromoConfig, Audio coinCollectSound, Subject<ScreenEvent> eventStream, MainControllerCommonArgs commonArgs, ScreenController.IgnoreBackClicks ignoreBackPresses, Option<GreedyGamePromotion.Init> ggPromotion, LoadingCoverBinding loadingCoverBinding, Option<ISubscriptionHandler> subscriptions) {
      this.screens = screens;
      this.iab = iab;
      this.rateUs = rateUs;
      this.additionalButtonsPanel = additionalButtonsPanel;
      this.offerwall = offerwall;
      this.unlockedFeatures = unlockedFeatures;
      this.analytics = analytics;
      this.ads = ads;
      this.lorvarelConfig = lorvarelConfig;
      this.gameConfigCommon = gameConfigCommon;
      this.dialogFactory = dialogFactory;
      this.noAdsDisabled = noAdsDisabled;
      this.lorvarelXPromoConfig = lorvarelXPromoConfig;
      this.coinCollectSound = coinCollectSound;
      this.eventStream = eventStream;
      this.commonArgs = commonArgs;
      this.ignoreBackPresses = ignoreBackPresses;
      this.ggPromotion = ggPromotion;
      this.loadingCoverBinding = loadingCoverBinding;
      this.subscriptions = subscriptions;
    }

    /// <summary>
    /// String interpolation renders a null field as empty text, so a missing dependency shows as an
    /// empty value after its name.
    /// </summary>
    public override string ToString() => $"{nameof(MainControllerInitArgs)}(screens: {screens}, iab: {iab}, rateUs: {rateUs}, additionalButtonsPanel: {additionalButtonsPanel}, offerwall: {offerwall}, unlockedFeatures: {unlockedFeatures}, analytics: {analytics}, ads: {ads}, lorvarelConfig: {lorvarelConfig}, gameConfigCommon: {gameConfigCommon}, dialogFactory: {dialogFactory}, noAdsDisabled: {noAdsDisabled}, lorvarelXPromoConfig: {lorvarelXPromoConfig}, coinCollectSound: {coinCollectSound}, eventStream: {eventStream}, commonArgs: {commonArgs}, ignoreBackPresses: {ignoreBackPresses}, ggPromotion: {ggPromotion}, loadingCoverBinding: {loadingCoverBinding}, subscriptions: {subscriptions})";
    /// <summary>
    /// Folds the fields in declaration order: each step multiplies the running hash by 397 and XORs
    /// in the next field's hash, and a null reference adds 0. If screens hashes to 1 and iab to 2,
    /// the value becomes 1 * 397 = 397, then 397 ^ 2 = 399. Reordering the fields changes every
    /// result.
    /// </summary>
    public override int GetHashCode() {
      // unchecked lets the repeated multiplication wrap on int overflow instead of throwing when
      // the build checks arithmetic.
      unchecked {
        var hashCode = screens == null ? 0 : screens.GetHashCode();
        hashCode = (hashCode * 397) ^ iab.GetHashCode();
        hashCode = (hashCode * 397) ^ (rateUs == null ? 0 : rateUs.GetHashCode());
        hashCode = (hashCode * 397) ^ (additionalButtonsPanel == null ? 0 : additionalButtonsPanel.GetHashCode());
        hashCode = (hashCode * 397) ^ (offerwall == null ? 0 : offerwall.GetHashCode());
        hashCode = (hashCode * 397) ^ (unlockedFeatures == null ? 0 : unlockedFeatures.GetHashCode());
        hashCode = (hashCode * 397) ^ (analytics == null ? 0 : analytics.GetHashCode());
        hashCode = (hashCode * 397) ^ (ads == null ? 0 : ads.GetHashCode());
        hashCode = (hashCode * 397) ^ (lorvarelConfig == null ? 0 : lorvarelConfig.GetHashCode());
        hashCode = (hashCode * 397) ^ gameConfigCommon.GetHashCode();
        hashCode = (hashCode * 397) ^ (dialogFactory == null ? 0 : dialogFactory.GetHashCode());
        hashCode = (hashCode * 397) ^ noAdsDisabled.GetHashCode();
        hashCode = (hashCode * 397) ^ (lorvarelXPromoConfig == null ? 0 : lorvarelXPromoConfig.GetHashCode());
        hashCode = (hashCode * 397) ^ coinCollectSound.GetHashCode();
        hashCode = (hashCode * 397) ^ (eventStream == null ? 0 : eventStream.GetHashCode());
        hashCode = (hashCode * 397) ^ (commonArgs == null ? 0 : commonArgs.GetHashCode());
        hashCode = (hashCode * 397) ^ (ignoreBackPresses == null ? 0 : ignoreBackPresses.GetHashCode());
        hashCode = (hashCode * 397) ^ ggPromotion.GetHashCode();
        hashCode = (hashCode * 397) ^ (loadingCoverBinding == null ? 0 : loadingCoverBinding.GetHashCode());
        hashCode = (hashCode * 397) ^ subscriptions.GetHashCode();
        return hashCode;
      }
    }

    /// <summary>
    /// Reference fields go through static object.Equals, which counts two nulls as equal; the
    /// Option, Future and Audio fields use their own Equals. The leading true changes nothing.
    /// other must be non-null because its fields are read directly; the object overload and the
    /// operators only get here once null is ruled out.
    /// </summary>
    public bool Equals(MainControllerInitArgs other) => true && Equals(screens, other.screens) && iab.Equals(other.iab) && Equals(rateUs, other.rateUs) && Equals(additionalButtonsPanel, other.additionalButtonsPanel) && Equals(offerwall, other.offerwall) && Equals(unlockedFeatures, other.unlockedFeatures) && Equals(analytics, other.analytics) && Equals(ads, other.ads) && Equals(lorvarelConfig, other.lorvarelConfig) && Equals(gameConfigCommon, other.gameConfigCommon) && Equals(dialogFactory, other.dialogFactory) && noAdsDisabled.Equals(other.noAdsDisabled) && Equals(lorvarelXPromoConfig, other.lorvarelXPromoConfig) && coinCollectSound.Equals((object) other.coinCollectSound) && Equals(eventStream, other.eventStream) && Equals(commonArgs, other.commonArgs) && Equals(ignoreBackPresses, other.ignoreBackPresses) && ggPromotion.Equals(other.ggPromotion) && Equals(loadingCoverBinding, other.loadingCoverBinding) && subscriptions.Equals(other.subscriptions);

    /// <summary>
    /// A matching reference returns true at once. The is test is false for null and for other
    /// types, so only MainControllerInitArgs instances reach the typed comparison.
    /// </summary>
    public override bool Equals(object obj) => (object)this == obj || obj is MainControllerInitArgs && Equals((MainControllerInitArgs) obj);
    /// <summary>
    /// object.Equals returns true for two nulls and false when exactly one is null. Otherwise it
    /// calls left's Equals(object), so == never throws on null operands.
    /// </summary>
    public static bool operator ==(MainControllerInitArgs left, MainControllerInitArgs right) => object.Equals((object)left, (object)right);
    public static bool operator !=(MainControllerInitArgs left, MainControllerInitArgs right) => !object.Equals((object)left, (object)right);
  }
  
  public partial class MainControllerCommonArgs : IEquatable<MainControllerCommonArgs> {
    public readonly IDisposableTracker tracker;
    public readonly StageReporting<InitStageName> stageReporting;
    public readonly ITiming timing;
    public readonly DataForGameType gameData;
    public readonly SpriteRenderer background;
    public readonly Ferr2DT_PathTerrain menuTerrain;
    public readonly AudioSource backgroundAudio;
    /// <summary>
    /// MainControllerInitArgs.somethingEverPurchased reads its value through this field.
    /// </summary>
    public readonly ModelsInitPart modelsInitPart;
    public readonly Camera canvasCamera;
    public readonly ControllerMouseCursor.Init controllerMouseCursor;
    public readonly IRxRef<bool> cmcInScreens;
    public readonly DataCollectionAllowedByLaw dataCollectionAllowedByLaw;
    public readonly Transform gyroBackground;
    public readonly Camera mainCamera;
    /// <summary>
    /// These are promises rather than plain values. The Action here and the CurrentScreenInfo
    /// function in screenDataP can therefore be supplied after these args are built.
    /// </summary>
    public readonly Promise<Action> onInitializationFinishedP;
    public readonly Promise<Fn<CurrentScreenInfo>> screenDataP;
    public readonly IRxVal<bool> subscriptionActive;
    public readonly CarMaterialFactory carMaterialFactory;
    public readonly CarAudioDataSO defaultCarDriveAudio;

    /// <summary>
    /// Assigns each of the nineteen parameters to its field unchanged, with no null checks.
    /// </summary>
    public MainControllerCommonArgs(IDisposableTracker tracker, StageReporting<InitStageName> stageReporting, ITiming timing, DataForGameType gameData, SpriteRenderer background, Ferr2DT_PathTerrain menuTerrain, AudioSource backgroundAudio, ModelsInitPart modelsInitPart, Camera canvasCamera, ControllerMouseCursor.Init controllerMouseCursor, IRxRef<bool> cmcInScreens, DataCollectionAllowedByLaw dataCollectionAllowedByLaw, Transform gyroBackground, Camera mainCamera, Promise<Action> onInitializationFinishedP, Promise<Fn<CurrentScreenInfo>> screenDataP, IRxVal<bool> subscriptionActive, CarMaterialFactory carMaterialFactory, CarAudioDataSO defaultCarDriveAudio) {
      this.tracker = tracker;
      this.stageReporting = stageReporting;
      this.timing = timing;
      this.gameData = gameData;
      this.background = background;
      this.menuTerrain = menuTerrain;
      this.backgroundAudio = backgroundAudio;
      this.modelsInitPart = modelsInitPart;
      this.canvasCamera = canvasCamera;
      this.controllerMouseCursor = controllerMouseCursor;
      this.cmcInScreens = cmcInScreens;
      this.dataCollectionAllowedByLaw = dataCollectionAllowedByLaw;
      this.gyroBackground = gyroBackground;
      this.mainCamera = mainCamera;
      this.onInitializationFinishedP = onInitializationFinishedP;
      this.screenDataP = screenDataP;
      this.subscriptionActive = subscriptionActive;
      this.carMaterialFactory = carMaterialFactory;
      this.defaultCarDriveAudio = defaultCarDriveAudio;
    }

    /// <summary>
    /// Lists all nineteen fields by name; a null field appears as empty text.
    /// </summary>
    public override string ToString() => $"{nameof(MainControllerCommonArgs)}(tracker: {tracker}, stageReporting: {stageReporting}, timing: {timing}, gameData: {gameData}, background: {background}, menuTerrain: {menuTerrain}, backgroundAudio: {backgroundAudio}, modelsInitPart: {modelsInitPart}, canvasCamera: {canvasCamera}, controllerMouseCursor: {controllerMouseCursor}, cmcInScreens: {cmcInScreens}, dataCollectionAllowedByLaw: {dataCollectionAllowedByLaw}, gyroBackground: {gyroBackground}, mainCamera: {mainCamera}, onInitializationFinishedP: {onInitializationFinishedP}, screenDataP: {screenDataP}, subscriptionActive: {subscriptionActive}, carMaterialFactory: {carMaterialFactory}, defaultCarDriveAudio: {defaultCarDriveAudio})";
    /// <summary>
    /// Uses the same reference check and type test as the init args, then defers to the typed
    /// IEquatable overload.
    /// </summary>
    public override bool Equals(object obj) => (object)this == obj || obj is MainControllerCommonArgs && Equals((MainControllerCommonArgs) obj);
    public static bool operator ==(MainControllerCommonArgs left, MainControllerCommonArgs right) => object.Equals((object) left, (object) right);
    public static bool operator !=(MainControllerCommonArgs left, MainControllerCommonArgs right) => !object.Equals((object) left, (object) right);
  }
  
  public class MainController {
    
  }
}
