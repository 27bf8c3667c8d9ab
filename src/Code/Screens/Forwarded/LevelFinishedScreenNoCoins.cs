/*
 * Shows the level-finished screen without any coin features. The coin model, sounds, config,
 * analytics and material factory passed to createScreen are ignored. prepareForShowing stores a
 * workflow closure, and onEnter runs it after the base entry logic. The workflow shows the win or
 * fail screen, refreshes timers, and finally shows the interstitial, buttons and rate-us prompt.
 */
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens.Events;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Screens.Forwarded {
  public class LevelFinishedScreenNoCoins: LevelFinishedScreen {
    public override LevelFinishedScreenBase.Init createScreen(
      IObserver<ScreenEvent> eventStream, WorldModel world, IGameSpecificConfig config,
      GameConfigCommon commonConfig, LORVARELAnalytics analytics, Option<GameCoinsModel> coinsModelOpt,
      Option<SoundInfo> watchAdToGetMoreCoinsSound, Future<LORVARELAds> adsF,
      CarMaterialFactory carMaterialFactory
    ) => new Init(this, eventStream, world, adsF);

    public new class Init: LevelFinishedScreen.Init {
      /// <summary>
      /// Pressing home emits the shared ScreenEventHomeClicked instance instead of any coin-related
      /// event.
      /// </summary>
      protected override ScreenEvent onHomeClicked { get => ScreenEventHomeClicked.instance; }
      public Init(
        LevelFinishedScreenNoCoins backing, IObserver<ScreenEvent> eventStream, WorldModel world,
        Future<LORVARELAds> adsF
    ) : base(backing, eventStream, world, adsF) { }

      public override void prepareForShowing(
      LevelId levelId, LevelCompletedData data, Option<AdvancedLevelResult> advancedResult, bool firstPlayExperience
      ) {
        base.prepareForShowing(levelId, data, advancedResult, firstPlayExperience);
        // The closure captures data, so the chain of futures is built only when onEnter invokes
        // it.
        workflow = () => {
          // On a win, timers and stars run together and zip waits for both; a loss shows no stars.
          var showStarsF = data.won
            ? showCompleteScreen().flatMap(_ => refreshTimers(data).zip(showStars(), (__, ___) => Unit.instance))
            : showFailedScreen().flatMap(_ => refreshTimers(data));
          return showStarsF.flatMap(_ => showInterstitialAndButtonsAndRateUs());
        };
      }

      public override void onEnter() {
        base.onEnter();
        // Relies on prepareForShowing having assigned workflow for the current level first.
        workflow();
      }
    }
  }
}
