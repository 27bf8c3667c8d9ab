/*
 * Turns the serialized screen components into screen initializers that are built only when first
 * needed. The nested Init constructor builds only the start screen right away. Every other screen
 * is wrapped in a lazy value, and once forced it is hidden and handed to runOnEveryScreen. Car
 * select, level select and level finished are reactive values mapped over the selected world: each
 * world change tears down the previous instance and clones a new one from that world's prefab.
 * Caller-supplied screens are reparented beside the start screen and joined to the same list.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Init;
using Assets.Code.Models;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Factories;
using Assets.Code.Screens.Forwarded;
using Assets.Code.Screens.Unlock;
using Assets.Code.UI;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;
using static com.beltelor.LORVARELLib.Functional.F;

namespace Assets.Code.Screens {
  public class ScreensBinding : MonoBehaviour {
    [SerializeField] StartScreen start;
    [SerializeField] WorldSelectScreen worldSelect;
    [SerializeField] WorldUnlockScreen worldUnlock;
    [SerializeField] NoAdsScreen noAds;
    [SerializeField] PlayScreen play;
    [SerializeField] ParentalGateScreen parentalGate;
    [SerializeField] SettingsScreen settings;
    [SerializeField] AboutScreen about;
    
    [SerializeField] Image blackBackground, whiteBackground;
    [SerializeField] SubscriptionBinding subscriptionPrefab;
    
    /// <summary>
    /// Reads the serialized fields through backing whenever a lazy screen is forced, so the
    /// ScreensBinding component must still exist at that point.
    /// </summary>
    public class Init {
      readonly ScreensBinding backing;
      /// <summary>
      /// Called on each screen once it exists, including every world-bound screen rebuilt after a
      /// world change.
      /// </summary>
      readonly Act<IScreen> runOnEveryScreen;
      
      public readonly LazyVal<IRxVal<CarSelectScreenBase.Init>> carSelect;
      public readonly LazyVal<IRxVal<LevelSelectScreen.Init>> levelSelect;
      public readonly LazyVal<IRxVal<LevelFinishedScreenBase.Init>> levelFinished;
      
      /// <summary>
      /// Order is start, world select, world unlock, no ads, play, parental gate, settings, then
      /// the additional screens; the world-bound screens and about are kept out of this list.
      /// </summary>
      public readonly ImmutableArray<LazyVal<IScreen>> allScreens; 
      public StartScreen.Init start { get; }
      public readonly LazyVal<WorldSelectScreen.Init> worldSelect;
      public readonly LazyVal<WorldUnlockScreen.Init> worldUnlock;
      public readonly LazyVal<NoAdsScreen.Init> noAds;
      public readonly LazyVal<PlayScreen.Init> play;
      public readonly LazyVal<ParentalGateScreen.Init> parentalGate;
      public readonly LazyVal<SettingsScreen.Init> settings;
      public readonly LazyVal<AboutScreen.Init> about;
      
      public Image blackBackground => backing.blackBackground;
      public Image whiteBackground => backing.whiteBackground;
      public SubscriptionBinding subscriptionPrefab => backing.subscriptionPrefab;

      public Init(
        ScreensBinding backing, 
        IEnumerable<LazyVal<IScreen>> additionalScreens,
        Fn<StartScreen, StartScreen.Init> startScreenInit,
        Fn<SettingsScreen, SettingsScreen.Init> settingsScreenInit,
        Fn<ParentalGateScreen, ParentalGateScreen.Init> parentalGateInit,
        ImmutableArray<WorldModel> worlds,
        IRxVal<WorldModel> selectedWorld,
        LORVARELAnalytics analytics,
        IGameSpecificConfig gameConfig,
        GameConfigCommon commonConfig,
        Future<LORVARELAds> ads,
        Act<IScreen> runOnEveryScreen,
        IObserver<ScreenEvent> eventStream,
        TagPrefab<PausePanelBinding> pausePanelPrefab,
        Option<TagPrefab<RevivePopupBinding>> revivePopupPrefab,
        Option<GameCoinsModel> coinsModelOpt,
        Option<SoundInfo> watchAdToGetMoreCoinsSound,
        Camera mainCamera,
        Camera canvasCamera,
        IRxVal<ScreenPosition> mouse,
        DataCollectionAllowedByLaw dataCollectionAllowedByLaw,
        LazyVal<DialogFactory> dialogFactory,
        Option<global::Code.Screens.Forwarded.CarUnlocksController> carUnlocksControllerOpt,
        Option<GreedyGamePromotion.Init> ggPromotion,
        Option<ScreensInitPart.CreateMiniGamesWorldFn> createMiniGamesWorldFn,
        Option<ITLPIAB> lorvarelIabOpt,
        CarMaterialFactory carMaterialFactory
      ) {
        this.backing = backing;
        this.runOnEveryScreen = runOnEveryScreen;

        // Built eagerly because additional screens and world-bound clones are parented under this
        // screen's parent transform.
        start = startScreenInit(backing.start);
        
        // Each screen constructor below runs only when its lazy value is first forced.
        worldSelect = loggedLazy(
          "WorldSelectScreen", () => new WorldSelectScreen.Init(
            backing.worldSelect, worlds, canvasCamera, mouse, createMiniGamesWorldFn,
            carMaterialFactory
          )
        );
        worldUnlock = loggedLazy(
          "WorldUnlockScreen", () => new WorldUnlockScreen.Init(backing.worldUnlock, ads, analytics, selectedWorld)
        );

        noAds = loggedLazy("NoAdsScreen", () => new NoAdsScreen.Init(backing.noAds));
        play = loggedLazy("PlayScreen", () => new PlayScreen.Init(
          mainCamera, backing.play, pausePanelPrefab, revivePopupPrefab, ads, carMaterialFactory
        ));
        settings = loggedLazy(
          "SettingsScreen", () => settingsScreenInit(backing.settings)
        );
        
        parentalGate = loggedLazy("ParentalGateScreen", () => parentalGateInit(backing.parentalGate));
        about = loggedLazy(
          "AboutScreen", () => new AboutScreen.Init(
            backing.about, eventStream, dataCollectionAllowedByLaw, dialogFactory
          )
        );

        // lazyLift wraps the already built start screen so it fits beside the lazy ones, and
        // upcast keeps the others lazy while exposing them as IScreen.
        var screens = list(
          lazyLift((IScreen)start), worldSelect.upcast<WorldSelectScreen.Init, IScreen>(),
          worldUnlock.upcast<WorldUnlockScreen.Init, IScreen>(), noAds.upcast<NoAdsScreen.Init, IScreen>(),
          play.upcast<PlayScreen.Init, IScreen>(), parentalGate.upcast<ParentalGateScreen.Init, IScreen>(),
          settings.upcast<SettingsScreen.Init, IScreen>()
        );

        foreach (var additionalScreen in additionalScreens) {
          // Passing false keeps the screen's local layout under the new parent rather than its
          // world position. Index 1 places it right after the first sibling, so with children
          // [background, start] it lands between them and draws above the background.
          additionalScreen.onComplete(screen => {
            var trans = screen.gameObject.transform;
            trans.SetParent(start.gameObject.transform.parent, false);
            trans.SetSiblingIndex(1);
          });
          // Appended after the fixed screens, so they keep the positions listed above.
          screens.Add(additionalScreen);
        }
        this.allScreens = screens.ToImmutableArray();

        // Every listed screen is deactivated as soon as it is built, so callers must activate a
        // screen before showing it.
        foreach (var lazyScreen in allScreens) {
          lazyScreen.onComplete(s => {
            s.gameObject.SetActive(false);
            runOnEveryScreen(s);
          });
        }
        
        // When there is no in-app billing option the flag is a constant false. Otherwise it is
        // true only when billingSupported holds a nested value that flattens to Some.
        carSelect = loggedLazy("CarSelectScreen", () =>
          worldBoundedScreen(
            selectedWorld, w => w.binding.carSelectScreenPrefab, (p, w) => p.createScreen(
              w, gameConfig, ads, analytics, carUnlocksControllerOpt,
              canvasCamera, mouse, ggPromotion,
              lorvarelIabOpt.fold(
                RxVal.cached(false),
                iab => iab.billingSupported.toRxVal().map(a => a.flatten().isSome)
              ),
              carMaterialFactory
            )
          )
        );
        
        levelSelect = loggedLazy("LevelSelectScreen", () =>
          worldBoundedScreen(
            selectedWorld, w => w.binding.levelSelectScreenPrefab,
            (p, w) => p.createScreen(eventStream, w, canvasCamera, mouse)
          )
        );
        levelFinished = loggedLazy("LevelFinishedScreen", () =>
          worldBoundedScreen(
            selectedWorld, w => w.binding.finishScreenPrefab,
            (p, w) => p.createScreen(
              eventStream, w, gameConfig, commonConfig, analytics, coinsModelOpt, watchAdToGetMoreCoinsSound, 
              ads, carMaterialFactory
            )
          )
        );
      }

      /// <summary>
      /// Maps each selected world to a freshly built screen. The world supplies the prefab through
      /// extract, and create turns the clone into the screen, so only one instance per screen kind
      /// exists at a time.
      /// </summary>
      IRxVal<Scr> worldBoundedScreen<Prefab, Scr>(
        IRxVal<WorldModel> selectedWorld, Fn<WorldModel, Prefab> extract, Fn<Prefab, WorldModel, Scr> create
      ) where Prefab : ScreenBehaviour where Scr : class, IUsableScreen {
        // Captured by the map closure and shared across its calls, so the next world change can
        // find and remove the screen built for the previous world.
        Scr currentScreen = null;
        return selectedWorld.map(world => {
          if (currentScreen != null) {
            // Dispose runs only for screens that implement IDisposable, and always before the
            // GameObject is destroyed.
            F.opt(currentScreen as IDisposable).each(screen => screen.Dispose());
            Destroy(currentScreen.gameObject);
          }
          // The clone is placed under the same parent as the start screen, at the same sibling
          // index as the additional screens.
          var screenInstance = extract(world).clone(parent: backing.start.transform.parent);
          screenInstance.gameObject.transform.SetSiblingIndex(1);
          currentScreen = create(screenInstance, world);
          // The true argument also collects inactive children, so elements under disabled objects
          // receive the world too.
          var elements =
            currentScreen.gameObject.GetComponentsInChildren<IWorldBoundedScreenElement>(true);
          foreach (var element in elements) element.init(world);
          runOnEveryScreen(currentScreen);
          // Stays hidden until shown, matching the fixed screens, even though it is rebuilt on
          // every world change.
          currentScreen.gameObject.SetActive(false);
          return currentScreen;
        });
      }
    }
  }
}
