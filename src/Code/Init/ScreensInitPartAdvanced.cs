/*
 * Adds fuel rules to the shared screen setup for the advanced mode. After the base init builds the
 * screens, it keeps the level select screen, sends car clicks to selection and gives the model to
 * every advanced element on each screen. Loading a level checks fuel first and spends it only when
 * the base load succeeds. Refill clicks are handled here by mode, and every other event goes to
 * the base handler.
 */
using System;
using System.Collections.Immutable;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.Forwarded;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;

namespace Assets.Code.Init {
  public class ScreensInitPartAdvanced : ScreensInitPart {
    public readonly DataForGameTypeAdvanced gameData;
    public readonly AdvancedGameModel model;

    public LevelSelectScreenAdvanced.Init levelSelect { get; private set; }

    public ScreensInitPartAdvanced(
      ScreensInitPartArgs baseArgs, DataForGameTypeAdvanced gameData, AdvancedGameModel model
    ) : base(baseArgs, ImmutableList<LazyVal<IScreen>>.Empty) {
      this.gameData = gameData;
      this.model = model;
    }

    public override void init(
      UnityEngine.Camera canvasCamera, ControllerMouseCursor.Init controllerMouseCursor,
      IRxRef<bool> cmcInScreens, DataCollectionAllowedByLaw dataCollectionAllowedByLaw,
      Promise<Fn<CurrentScreenInfo>> screenDataP, ITiming timing, IRxVal<bool> subscribedToValsaViaKids
    ) {
      base.init(
        canvasCamera, controllerMouseCursor, cmcInScreens, dataCollectionAllowedByLaw, screenDataP,
        timing, subscribedToValsaViaKids
      );
      // This needs base.init to run first, because that call fills screens; the cast throws if the
      // level select screen is not the advanced variant.
      levelSelect = (LevelSelectScreenAdvanced.Init) screens.levelSelect.strict.value;
      screens.carSelect.onComplete(screen => screen
        .flatMap(a => a.carClick).subscribe(tracker, selectACar)
      );
    }

    protected override void runOnEveryScreen(IScreen screen) {
      base.runOnEveryScreen(screen);
      // The true argument also includes inactive children, so elements on hidden panels get the
      // model too.
      foreach (var elem in screen.gameObject.GetComponentsInChildren<IAdvancedScreenElement>(true))
        elem.initAdvanced(model);
    }

    protected override void onLevelCompleted(LevelCompletedData data) {
      // Fuel is added before the base handling runs, so the model already holds it when the base
      // code reacts.
      if (data.won && model.rewardFuelOnWin) model.gotFuel();
      base.onLevelCompleted(data);
    }

    protected override bool handleScreenEvent(ScreenEvent evt) {
      // Only refill clicks enter this loop, and returning true marks the event as handled.
      foreach (var clicked in F.opt(evt as ScreenEventRefillClicked)) {
        if (clicked.mode == ScreenEventRefillClicked.Mode.Free)
          model.fullRefill();
        else if (clicked.mode == ScreenEventRefillClicked.Mode.Buy) {
          // ReSharper disable once RedundantNameQualifier // It's on purpose, IDE is retarded about it.
          foreach (var iab in this.iabOpt) {
            // The identity flatMap leaves a single option: when it is empty the connection dialog
            // opens, otherwise the refill item is bought and the tank is filled only if the
            // purchase succeeds.
            iab.billingSupported.value
              .flatMap(F.id)
              .voidFold(
                () => dialogFactory.strict
                  .createShortInfo("Connection problem.\nTry again later.", "Close"),
                _iab => PurchasesInitPart.purchaseItem(
                  sc, false, this.analytics, _iab, gameData.refillFuel, screens,
                  this.dialogFactory
                ).onComplete(success => {
                  if (success) model.fullRefill();
                })
              );
          }
        }
        else if (clicked.mode == ScreenEventRefillClicked.Mode.WatchAd) {
          // With no loaded ad network or no rewarded video, the info dialog opens; fuel is granted
          // and the panel hidden only once the video counts as watched.
          adsPart.ads.value.flatMap(ads =>
            ads.showRewarded(clicked.analyticsScreenName)
          ).voidFold(
            () => dialogFactory.strict.createShortInfo("No videos available.\nTry again later.", "Close"),
            result => {
              var videoWatchedF = result.videoWatched;
              videoWatchedF.onComplete(success => {
                if (success) {
                  model.gotFuel();
                  levelSelect.hideRefillPanel();
                }
              });
            }
          );
        }
        else {
          // Unknown modes are logged and reported as unhandled, and the base handler is skipped.
          Log.d.error($"Unknown mode '{clicked.mode}' for {clicked}!");
          return false;
        }
        return true;
      }
      return base.handleScreenEvent(evt);
    }

    protected override void nextLevel() {
      // This goes back one screen and opens the info panel for the next level number instead of
      // loading that level directly.
      sc.back();
      levelSelect.showLevelInfoPanel(selectedLevelNumber.next);
    }

    protected override bool loadSelectedLevel() {
      // Only a value of exactly zero blocks the load.
      var zeroFuel = model.currentFuel.value == 0;
      if (zeroFuel) {
        levelSelect.showRefillPanel();
        return false;
      }
      var res = base.loadSelectedLevel();
      // Fuel is spent only after a successful load, so a failed load costs nothing.
      if (res) model.useFuel();
      return res;
    }
  }
}
