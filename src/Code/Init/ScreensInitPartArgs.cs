// The game's arguments of the screens part: the shared init arguments plus what each flavor chooses.
using System.Collections.Immutable;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Cars.Customizable;
using Assets.Code.Cars.assets;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Factories;
using Assets.Code.Utils;
using Audio = Assets.Code.Utils.Audio;
using Code.Screens.Forwarded;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Init {
  /// <summary>
  /// Bundles what the screens part needs: the values a game flavor chooses are stored as fields,
  /// and the rest are read from the shared init arguments on each access.
  /// </summary>
  public class ScreensInitPartArgs {
    public readonly DataForGameType gameData;
    public readonly IRxRef<WorldModel> selectedWorld;
    public readonly AdsInitPart adsPart;
    public readonly IGameSpecificConfig gameConfig;
    /// <summary>
    /// Flavors without car unlocks pass None, as the advanced flavor does.
    /// </summary>
    public readonly Option<CarUnlocksController> carUnlocksController;
    /// <summary>
    /// The advanced flavor passes false for both.
    /// </summary>
    public readonly bool useParentalGate, useFirstSessionExperience;
    public readonly Camera mainCamera;
    /// <summary>
    /// Passed in from the models part's cars.
    /// </summary>
    public readonly ModelsInitPart.AllCars allCars;
    /// <summary>
    /// Built once in the constructor from the loading cover binding and the game's loading text
    /// image.
    /// </summary>
    public readonly LoadingCoverBinding.Init loading;
    /// <summary>
    /// Kept private; the properties below expose only selected parts of it.
    /// </summary>
    readonly MainControllerInitArgs args;

    /// <summary>
    /// Stores each argument as given; only the loading cover is derived from them.
    /// </summary>
    public ScreensInitPartArgs(
      MainControllerInitArgs args, DataForGameType gameData, IRxRef<WorldModel> selectedWorld, AdsInitPart adsPart,
      IGameSpecificConfig gameConfig, Option<CarUnlocksController> carUnlocksController,
      bool useParentalGate, bool useFirstSessionExperience, Camera mainCamera, ModelsInitPart.AllCars allCars
    ) {
      this.args = args;
      this.gameData = gameData;
      // The same ref that the startup subscriptions react to, so writing to it changes the menu
      // background, ground and music.
      this.selectedWorld = selectedWorld;
      this.adsPart = adsPart;
      this.gameConfig = gameConfig;
      this.carUnlocksController = carUnlocksController;
      this.useParentalGate = useParentalGate;
      this.useFirstSessionExperience = useFirstSessionExperience;
      this.mainCamera = mainCamera;
      this.allCars = allCars;
      loading = new LoadingCoverBinding.Init(args.loadingCoverBinding, gameData.loadingTextImage);
    }

    /// <summary>
    /// Each of these properties reads through to args on every access, so it returns whatever args
    /// holds at that moment.
    /// </summary>
    public ScreensBinding screens => args.screens;
    public Option<ITLPIAB> iab => args.iab;
    public RateUs rateUs => args.rateUs;
    public RectTransform additionalButtonsPanel => args.additionalButtonsPanel;
    public UnlockedFeatures unlockedFeatures => args.unlockedFeatures;
    public LORVARELAnalytics analytics => args.analytics;
    public IDelayedInitSubsystem<LORVARELConfig> lorvarelConfig => args.lorvarelConfig;
    public GameConfigCommon gameConfigCommon => args.gameConfigCommon;
    public LazyVal<DialogFactory> dialogFactory => args.dialogFactory;
    public IDelayedInitSubsystem<TLPXPromoStatefulConfig> lorvarelXPromoConfig => args.lorvarelXPromoConfig;
    public Audio coinCollectSound => args.coinCollectSound;
    public Subject<ScreenEvent> eventStream => args.eventStream;
    public IRxVal<bool> somethingEverPurchased => args.somethingEverPurchased;
    public ScreenController.IgnoreBackClicks ignoreBackPresses => args.ignoreBackPresses;
    public Option<GreedyGamePromotion.Init> ggPromotion => args.ggPromotion;
    /// <summary>
    /// World models, prefs, the menu terrain and the car assets come from the common arguments and
    /// their models part rather than from the top-level arguments.
    /// </summary>
    public ImmutableArray<WorldModel> wModels => args.commonArgs.modelsInitPart.wModels;
    public global::Code.GamePrefs gamePrefs => args.commonArgs.modelsInitPart.gamePrefs;
    public Ferr2DT_PathTerrain menuTerrain => args.commonArgs.menuTerrain;
    public CarMaterialFactory carMaterialFactory => args.commonArgs.carMaterialFactory;
    public CarAudioDataSO defaultCarDriveAudio => args.commonArgs.defaultCarDriveAudio;
  }
}
