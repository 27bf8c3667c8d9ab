/*
 * Extends the coin-reward level-finished screen so that a win first shows a box with the finishing
 * place and its trophy, and then runs the inherited reward flow. Init records the box's sibling
 * index and background alpha once, and each showing restores them. prepareForShowing wraps the
 * existing workflow so the trophy shows, holds, hides, and then hands over to the base workflow.
 * getRandomWinnings rebuilds a currency reward with the trophy multiplier for the finishing place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.LevelFinish;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Forwarded {
  public class LevelFinishedScreenRC : LevelFinishedScreenWithCoins {
    [SerializeField, NotNull] private WinningBoxRc winningBoxRc;
    
    /// <summary>
    /// The config is cast to FKRsGameConfig, so passing any other config type throws
    /// InvalidCastException.
    /// </summary>
    public override LevelFinishedScreenBase.Init createScreen(
        IObserver<ScreenEvent> eventStream, WorldModel world, IGameSpecificConfig config, GameConfigCommon commonConfig, LORVARELAnalytics analytics, 
        Option<Assets.Code.Models.GameCoinsModel> coinsModelOpt, Option<Assets.modules.module_sounds.SoundInfo> watchAdToGetMoreCoinsSound, 
        Future<LORVARELAds> adsF, CarMaterialFactory carMaterialFactory
    ) => new Init(
            this, eventStream, world, (FKRsGameConfig) config, commonConfig, analytics, coinsModelOpt, watchAdToGetMoreCoinsSound, 
            adsF, carMaterialFactory
        );
    
    public class Init : LevelFinishedScreenWithCoins.Init {
      private readonly LevelFinishedScreenRC backing;
      private readonly int siblingIndex;
      private readonly float backgroundAlpha;

      public Init(
          LevelFinishedScreenRC backing,
          IObserver<ScreenEvent> eventStream, WorldModel world, FKRsGameConfig config, GameConfigCommon commonConfig, LORVARELAnalytics analytics, Option<GameCoinsModel> coinsModelOpt, 
          Option<Assets.modules.module_sounds.SoundInfo> watchAdToGetMoreCoinsSound, Future<LORVARELAds> adsF, CarMaterialFactory carMaterialFactory
      ) : base(backing, eventStream, world, config, commonConfig, analytics, coinsModelOpt, watchAdToGetMoreCoinsSound, adsF, carMaterialFactory) {
        this.backing = backing;
        // Read once at construction, so later showings can put back the alpha and the sibling
        // order even after the box has been changed.
        this.backgroundAlpha = backing.winningBoxRc.background.color.a;
        this.siblingIndex = backing.winningBoxRc.transform.GetSiblingIndex();
      }

      private WinningBoxRc winningBoxRc => backing.winningBoxRc;

      public override void prepareForShowing(LevelId levelId, LevelCompletedData data, Option<AdvancedLevelResult> advancedResult, bool firstPlayExperience) {
        base.prepareForShowing(levelId, data, advancedResult, firstPlayExperience);
        // Everything is hidden first, so a lost level shows none of the trophy box.
        hideAll();
        if (data.won) {
          winningBoxRc.transform.SetSiblingIndex(siblingIndex);
          winningBoxRc.background.applyAlpha(backgroundAlpha);
          // Reset to empty, so with no finish place the trophy stays disabled and the place text
          // stays blank.
          winningBoxRc.placeTrophy.enabled = false;
          winningBoxRc.transform.localScale = Vector3.one;
          winningBoxRc.placeText.text = "";
          // An Option is iterated as zero or one element, so this body runs at most once.
          foreach (var e in data.finishPlaceOpt) {
            winningBoxRc.placeTextAnimation.gameObject.SetActive(true);
            winningBoxRc.placeText.text = e.place.ToString();
            // If no trophy matches the place, placeTrophy stays disabled, and showTrophy then
            // plays the text animation at once.
            foreach (var tr in winningBoxRc.trophies.trophyByPlace(e)) {
              winningBoxRc.placeTrophy.sprite = tr.trophySprite;
              winningBoxRc.placeTrophy.enabled = true;
            }
          }
          // The previous workflow is copied to a local first; a lambda that read the field would
          // call itself instead of the base flow.
          var baseWorkflow = workflow;
          workflow = () => 
            showTrophy(600.millis())
            .flatMap(_ => hideTrophy())
            .flatMap(_ => baseWorkflow());
        }
      }

      protected override Either<CarWinnings, CurrencyWinnings> getRandomWinnings(
          uint finishedTimes, LevelFinishRewards rewards, List<CarsSkinModel> eligibleCars, int currencyWinnings,
          Option<FinishPlace> placeFinishedOpt
      ) {
        var winnings = base.getRandomWinnings(finishedTimes, rewards, eligibleCars, currencyWinnings, placeFinishedOpt);
        // Only a currency reward is replaced; car winnings, or currency without a finish place,
        // are returned unchanged.
        foreach (var cw in winnings.rightValue) {
          foreach (var e in placeFinishedOpt) {
            return new Either<CarWinnings, CurrencyWinnings>(new CurrencyWinnings(
              cw.fullAmount, winningBoxRc.trophies.trophyByPlace(e).fold(1, tr => tr.multiplier), winningBoxRc.denominator
            ));
          }
        }
        return winnings;
      }
      
      #region Show/Hide Trophy Animations
      
      private Future<Unit> showTrophy(Duration showTrophyTime) {
        // True when no trophy is shown; then the text animates together with the box instead of
        // after the trophy animation.
        var textAnimationPlayed = !winningBoxRc.placeTrophy.enabled;
        winningBoxRc.gameObject.SetActive(true);
        winningBoxRc.trophyAnimation.DORestart();
        // The text is kept hidden until its own animation restarts it.
        winningBoxRc.placeTextAnimation.gameObject.SetActive(false);
        if (textAnimationPlayed) textAnimation();

        return Future.fromCoroutine(showTrophyAnimations(showTrophyTime, textAnimationPlayed));
      }

      /// <summary>
      /// Timeline example: with a 0.5 s trophy, a 0.3 s text and a 0.6 s hold, the text starts at
      /// 0.5 s, the reverse starts at 1.4 s and the box hides at 1.9 s.
      /// </summary>
      private IEnumerator showTrophyAnimations(Duration showTrophyTime, bool showTextAtWithMainAnimation) {
        yield return new WaitForSeconds(winningBoxRc.trophyAnimation.duration);
        if (!showTextAtWithMainAnimation) textAnimation();
        // This wait always includes the text duration, even when the text animation already
        // started with the box.
        yield return new WaitForSeconds(winningBoxRc.placeTextAnimation.duration + showTrophyTime.seconds);
        winningBoxRc.trophyAnimation.DOPlayBackwards();
        yield return new WaitForSeconds(winningBoxRc.trophyAnimation.duration);
        winningBoxRc.gameObject.SetActive(false);
      }

      private void textAnimation() {
        winningBoxRc.placeTextAnimation.gameObject.SetActive(true);
        winningBoxRc.placeTextAnimation.DORestart();
      }

      /// <summary>
      /// When the box is still shown, the returned future finishes one trophy-animation duration
      /// after the backward play starts.
      /// </summary>
      private Future<Unit> hideTrophy() {
        if (!winningBoxRc.gameObject.activeSelf) return Future.successful(F.unit);
        winningBoxRc.trophyAnimation.DOPlayBackwards();
        return Future.delay(Duration.fromSeconds(winningBoxRc.trophyAnimation.duration), F.unit); 
      }
      
      #endregion
    }
  }
}
