/*
 * Drives the mini-games menu, which has a button for each of five games, each paired with a scene
 * reference set in the inspector. The nested Init wires every button when it is built. It loads
 * the chosen game's scene under a loading cover, builds that game's screen and pushes a
 * change-to-screen event. Three games can be locked behind a rewarded video, except one picked at
 * random and kept in player prefs. While the loading cover is active, clicks and back presses are
 * ignored, and failures show a generic dialog and are logged.
 */
using System.Collections.Immutable;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Cars;
using Assets.Code.Cars.Customizable;
using Assets.Code.Cars.assets;
using Assets.Code.Configuration;
using Assets.Code.Init;
using Assets.Code.Models;
using JetBrains.Annotations;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.puzzle;
using Assets.Code.Screens.Unlock;
using Assets.Code.Sounds;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GreedyGamePromotionInit = Assets.Code.Ads.GreedyGame.GreedyGamePromotion.Init;

namespace Assets.Code.MiniGames {
  #region Screen Implementation

  public class MiniGamesScreen : ScreenBehaviour {
    private static class MiniGameType_ {
      /// <summary>
      /// Stores the enum as its single underlying byte and reads it back by casting, so
      /// BalloonPopping is written as 2 and read back as Some(BalloonPopping).
      /// </summary>
      public static readonly ISerializedRW<MiniGameType> rw =
        SerializedRW.map(
          SerializedRW.byte_,
          (byte a) => ((MiniGameType) a).some(),
          (MiniGameType a) => (byte) a
        );
    }

    /// <summary>
    /// Member order sets the stored byte values, so reordering members changes which game a saved
    /// randomlyUnlocked pref names.
    /// </summary>
    public enum MiniGameType : byte {
      Memory, MatchShapes, BalloonPopping, Puzzle, Coloring,
    }

    /// <summary>
    /// Each game gets its own sealed closed subclass of the generic button-and-scene pair, which is
    /// used as the type of its serialized field.
    /// </summary>
    [System.Serializable]
    sealed class MemoryGameRef : MiniGameButtonWithRuntimeSceneRef<
      MemoryGameSceneRef
    > {}

    [SerializeField, NotNull] MemoryGameRef memory;
    public MemoryGameSceneRef memoryRef { get => memory.sceneRef; }

    [System.Serializable]
    sealed class PuzzleGameRef : MiniGameButtonWithRuntimeSceneRef<
      PuzzleSelectionSceneRef
    > {}

    [SerializeField, NotNull] PuzzleGameRef puzzle;
    public PuzzleSelectionSceneRef puzzleRef { get => puzzle.sceneRef; }

    [System.Serializable]
    sealed class ColoringGameRef : MiniGameButtonWithRuntimeSceneRef<
      ColoringBookSceneRef
    > {}

    [SerializeField, NotNull] ColoringGameRef coloring;
    public ColoringBookSceneRef coloringSceneRef => coloring.sceneRef;

    [System.Serializable]
    sealed class BalloonPopingGameRef : MiniGameButtonWithRuntimeSceneRef<
      BalloonPopingGameSceneRef
    > {}

    [SerializeField, NotNull] BalloonPopingGameRef balloonPopping;
    public BalloonPopingGameSceneRef balloonRef { get => balloonPopping.sceneRef; }

    [System.Serializable]
    sealed class MatchShapesGameRef : MiniGameButtonWithRuntimeSceneRef<
      MatchShapesGameSceneRef
    > {}

    [SerializeField, NotNull] MatchShapesGameRef matchShapes;
    public MatchShapesGameSceneRef matchRef { get => matchShapes.sceneRef; }

    /// <summary>
    /// Returns the same scene reference as puzzleRef.
    /// </summary>
    public PuzzleSelectionSceneRef puzzleSelectionSceneRef => puzzle.sceneRef;

    #region Screen

    /// <summary>
    /// Exposed to Init as buyAllContent.
    /// </summary>
    [SerializeField] [NotNull] UIClickForwarder buyAllButton;

    /// <summary>
    /// Gives None when enough cars are supplied, else an error naming both counts; Memory with 3
    /// cars and 4 required yields "Memory was given insufficient number of cars (given 3, required
    /// 4)."
    /// </summary>
    public static Option<ErrorMsg> validate(MiniGameType type, NonEmpty<ImmutableList<CarBinding>> cars, int requiredCarCount) =>
      cars.a.Count >= requiredCarCount
        ? Option<ErrorMsg>.None
        : new ErrorMsg(
          $"{type} was given insufficient number of cars " +
          $"(given {cars.a.Count}, required {requiredCarCount}).").some();

    public sealed class Init : DefaultScreen, IUsableScreen, IHasBuyWholeGameButton {
      public delegate void
        SetupMiniGameLockableButtonFn(MiniGameSelectButton button, bool lockEnabled, string analyticsScreenName, System.Action run);

      /// <summary>
      /// The default draws one of the three lockable games at random, and the game held here is
      /// exempt from the rewarded lock in setupButton.
      /// </summary>
      readonly PrefVal<MiniGameType> randomlyUnlocked =
        PrefVal.player.custom(
          "randomly-unlocked-minigame",
          new[] {
            MiniGameType.MatchShapes,
            MiniGameType.Memory,
            MiniGameType.BalloonPopping
          }.random().get,
          MiniGameType_.rw);

      readonly MiniGamesScreen backing;
      readonly LoadingCoverBinding.Init loading;
      readonly Camera mainCamera;
      readonly IObserver<ScreenEvent> eventStream;
      readonly LazyVal<DialogFactory> dialogFactory;
      readonly NonEmpty<ImmutableList<CarBinding>> cars;
      readonly Future<LORVARELAds> adsF;
      readonly MiniGamesCfg cfg;
      readonly IRxVal<bool> bannerIsShowing;
      readonly UnlockedFeatures unlockedFeatures;
      readonly CarMaterialFactory carMaterialFactory;
      readonly CarAudioDataSO defaultCarAudio;

      public UIClickForwarder buyAllContent => backing.buyAllButton;
      /// <summary>
      /// The setter ANDs with cfg.monetizationEnabled, so the button can never be shown while
      /// monetization is off, while the getter reports the real active state.
      /// </summary>
      public bool buyAllContentActive {
        get => buyAllContent.gameObject.activeSelf;
        set => buyAllContent.gameObject.SetActive(cfg.monetizationEnabled && value);
      }
      public bool buyAllContentHasPrice => false;

      public Init(
        MiniGamesScreen backing,
        LoadingCoverBinding.Init loading,
        NonEmpty<ImmutableList<CarBinding>> cars,
        IObserver<ScreenEvent> eventStream,
        Camera mainCamera,
        LazyVal<DialogFactory> dialogFactory,
        MiniGamesCfg cfg,
        Future<LORVARELAds> adsF,
        UnlockedFeatures unlockedFeatures,
        IRxVal<bool> bannerIsShowing,
        CarMaterialFactory carMaterialFactory,
        CarAudioDataSO defaultCarAudio
      ) : base(ScreensEnum.MiniGames) {
        this.backing = backing;
        this.loading = loading;
        this.eventStream = eventStream;
        this.mainCamera = mainCamera;
        this.dialogFactory = dialogFactory;
        this.cars = cars;
        this.adsF = adsF;
        this.cfg = cfg;
        this.unlockedFeatures = unlockedFeatures;
        this.bannerIsShowing = bannerIsShowing;
        this.carMaterialFactory = carMaterialFactory;
        this.defaultCarAudio = defaultCarAudio;

        // Initial visibility simply follows the monetization flag.
        buyAllContentActive = cfg.monetizationEnabled;

        // Coloring and Puzzle always pass lockEnabled false, so only these first three can ever be
        // locked.
        setupButton(backing.matchShapes.button, MiniGameType.MatchShapes, lockEnabled: true);
        setupButton(backing.memory.button, MiniGameType.Memory, lockEnabled: true);
        setupButton(backing.balloonPopping.button, MiniGameType.BalloonPopping, lockEnabled: true);
        setupButton(backing.coloring.button, MiniGameType.Coloring, lockEnabled: false);
        setupButton(backing.puzzle.button, MiniGameType.Puzzle, lockEnabled: false);
      }

      /// <summary>
      /// If the stored pref is Memory, Memory gets lockEnabled false while MatchShapes and
      /// BalloonPopping stay lockable.
      /// </summary>
      void setupButton(MiniGameSelectButton button, MiniGameType gameType, bool lockEnabled) =>
        setupLockableButton(button, lockEnabled && (gameType != randomlyUnlocked.value), this.analyticsScreenName(), () => runGame(gameType));

      /// <summary>
      /// Also handed to the puzzle and coloring bindings for their own buttons. A lock needs both
      /// lockEnabled and cfg.rewardedVideoMonetizationEnabled; it then tracks
      /// unlockedFeatures.rewardedVideosEnabled, and otherwise it is a constant false.
      /// </summary>
      void setupLockableButton(MiniGameSelectButton button, bool lockEnabled, string analyticsScreenName, System.Action run) {
        var shouldRequireRewarded =
          lockEnabled && cfg.rewardedVideoMonetizationEnabled ?
            unlockedFeatures.rewardedVideosEnabled :
            RxVal.cached(false);

        // The lock image mirrors the current requirement and updates whenever it changes.
        shouldRequireRewarded
          .subscribe(gameObject, require => button.lockedImage.SetActive(require));

        // When a video is required and the ads future already holds a value, a rewarded video is
        // shown and its videoWatched result decides the outcome. When no video is required, or ads
        // are not yet available, the result is an immediately successful true, so run is called
        // straight away.
        button.onClick.subscribe(gameObject, _ => {
          (
            shouldRequireRewarded.value
              .opt<Option<Future<bool>>>(() =>
                adsF.value.flatMap(ads =>
                  ads.showRewarded(analyticsScreenName)
                     .map(result => result.videoWatched)))
              .flatten()
              .getOrElse(Future.successful(true))
          ).onComplete(unlocked => { if (unlocked) run(); });
        });
      }

      /// <summary>
      /// Loads the scene, then applies create to the scene's binding component.
      /// </summary>
      Future<Either<ErrorMsg, IUsableScreen>> loadWithNonEmptyCars<BindingType>(
        RuntimeSceneRefWithComponent<BindingType> miniGameSceneRef,
        System.Fn<BindingType, Either<ErrorMsg, IUsableScreen>> create
      ) where BindingType : MonoBehaviour =>
        loadMiniGameScene(miniGameSceneRef).map(create);

      /// <summary>
      /// Memory and MatchShapes creation can yield a Left error, while the other three always yield
      /// Right. An unknown value throws at once instead of returning a failed future.
      /// </summary>
      Future<Either<ErrorMsg, IUsableScreen>> createMiniGameScreen(MiniGameType type) {
        switch (type) {
          case MiniGameType.Memory:
            return loadWithNonEmptyCars(backing.memory.sceneRef, binding =>
              MemoryScreenBinding.Init.create(
                cars, binding, eventStream, backing.memory.sceneRef, loading, carMaterialFactory
              ).mapRight(a => a as IUsableScreen)
            );
          case MiniGameType.MatchShapes:
            return loadWithNonEmptyCars(backing.matchShapes.sceneRef, binding =>
              MatchShapesScreenBinding.Init.create(
                cars, binding, eventStream, backing.matchShapes.sceneRef, loading, bannerIsShowing, carMaterialFactory
              ).mapRight(a => a as IUsableScreen)
            );
          case MiniGameType.BalloonPopping:
            return loadWithNonEmptyCars(backing.balloonPopping.sceneRef, binding =>
              F.right<ErrorMsg, IUsableScreen>(
                new BalloonPoppingScreenBinding.Init(binding, eventStream, cars, backing.balloonPopping.sceneRef, loading, carMaterialFactory, defaultCarAudio)));
          case MiniGameType.Puzzle:
            return loadMiniGameScene(backing.puzzle.sceneRef)
              .map(binding => F.right<ErrorMsg, IUsableScreen>(
                new PuzzleSelectionScreenBinding.Init(binding, eventStream, backing.puzzle.sceneRef, loading, setupLockableButton)));
          case MiniGameType.Coloring:
            return loadMiniGameScene(backing.coloring.sceneRef)
              .map(binding => F.right<ErrorMsg, IUsableScreen>(
                new ColoringBookBinding.Init(binding, eventStream, backing.coloring.sceneRef, setupLockableButton)));
          default:
            throw new System.ArgumentOutOfRangeException(nameof(type), type, null);
        }
      }

      const string ERROR_MESSAGE_TO_USER = "Sorry, an error has occured. We have been notified and will fix this issue as soon as we can!";
      /// <summary>
      /// Returning while the cover is active stops a second scene load from starting during the
      /// first. A Left result shows the error dialog, and a Right result switches to the new
      /// screen.
      /// </summary>
      void runGame(MiniGameType type) {
        if (loading.isActive.value) return;
        createMiniGameScreen(type).onComplete(e => e.voidFold(
          msg => logMiniGameError(msg, dialogFactory.strict),
          switchToMiniGameScreen));
      }

      /// <summary>
      /// The player sees only the fixed message, and the detailed error text goes to the log.
      /// </summary>
      static void logMiniGameError(ErrorMsg errorMessage, DialogFactory dialogFactory) {
        dialogFactory.createShortInfo(ERROR_MESSAGE_TO_USER,
                              "Close",
                              ModalDialog.ButtonColor.ORANGE,
                              new Vector2(),
                              null);
        Log.d.error(errorMessage.s);
      }

      /// <summary>
      /// Turns the main camera back on, which switchToMiniGameScreen turned off before leaving.
      /// </summary>
      public override void onEnter() {
        base.onEnter();
        mainCamera.enabled = true;
      }

      void switchToMiniGameScreen(IUsableScreen miniGameScreen) {
        // The menu camera is disabled before the change event so it does not render alongside the
        // mini game's scene.
        mainCamera.enabled = false;
        eventStream.push(new ScreenEventChangeToScreen(miniGameScreen));
      }

      /// <summary>
      /// Shows the cover without a loading bar and hides it once the load completes, whatever the
      /// result. The same future is returned so callers chain on it.
      /// </summary>
      Future<A> loadMiniGameScene<A>(RuntimeSceneRefWithComponent<A> sceneRef) where A : MonoBehaviour {
        loading.startedLoading(showLoadingBar: false);
        var future = sceneRef.load();
        future.onComplete(_ => {
          loading.finishedLoading();
        });
        return future;
      }

      /// <summary>
      /// While loading, back is consumed and the base handler is skipped.
      /// </summary>
      public override bool handleBack() => loading.isActive.value || base.handleBack();

      /// <summary>
      /// The backing MonoBehaviour's object, which the subscriptions above are tied to.
      /// </summary>
      public override GameObject gameObject => backing.gameObject;
    }

    #endregion
  }

  #endregion
}
