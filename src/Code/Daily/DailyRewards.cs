/*
 * Runs the daily reward screen: DailyRewards is the scene component that holds the card template,
 * the collect button and the tween settings, and its nested Init drives the screen.
 * updateForChangeScreen must run first, because it rebuilds five day cards and arms the exit;
 * onEnter then pops in today's checkmark and the collect button. A collect click or a back press
 * claims the reward once, shrinks the panel, moves today's card toward the middle slot and flies
 * coins or boxes to their counters. outro then destroys the card and signals the change to the
 * next screen, and screen events stay blocked from play until that signal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdvancedInspector;
using Assets.modules.module_sounds;
using Assets.Code.Currency;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Utils;
using DG.Tweening;
using JetBrains.Annotations;
using com.beltelor.LORVARELGame.LocalNotifications;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.animations;
using com.beltelor.LORVARELLib.Components.dispose;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Code.Daily
{

  public class DailyRewards : ScreenBehaviour, IMB_Update
  {
    [SerializeField] DailyRewardBinding bindings;
    [SerializeField] Transform horizontalLine;

    [SerializeField]
    UIClickForwarder collect;

    [SerializeField]
    SinusoidScale collectSinusoidScale;

    [SerializeField]
    [NotNull]
    NotificationTextsLists localNotificationTexts;

    public NotificationTexts notificationTexts => localNotificationTexts
      .randomLocalNotificationText("You've got a gift!", "Click on me and claim it now.");

    /// <summary>
    /// Raised from Unity's Update; Init subscribes to it in its constructor so its count-up timers
    /// advance every frame.
    /// </summary>
    event Action onUpdate;

    public void Update()
    {
      onUpdate?.Invoke();
    }

    const string GROUP_SCALE_DOWN = "Scale Down";
    [SerializeField]
    [Group(GROUP_SCALE_DOWN)]
    float scaleDownDuration = 0.25f;
    [SerializeField]
    [Group(GROUP_SCALE_DOWN)]
    Ease scaleDownEase = Ease.InCubic;

    const string GROUP_MOVE_DAY_TO_CENTER = "Move Current Day to Center";
    [SerializeField]
    [Group(GROUP_MOVE_DAY_TO_CENTER)]
    float moveDayToCenterDuration = 0.5f;
    [SerializeField]
    [Group(GROUP_MOVE_DAY_TO_CENTER)]
    Ease moveDayToCenterEase = Ease.InOutBounce;

    const string GROUP_OUTRO_CURRENT_DAY_SCALE_DOWN = "Outro - current day scale down";
    [SerializeField]
    [Group(GROUP_OUTRO_CURRENT_DAY_SCALE_DOWN)]
    float outroCurrentDayScaleDownDuration = 0.25f;
    [SerializeField]
    [Group(GROUP_OUTRO_CURRENT_DAY_SCALE_DOWN)]
    Ease outroCurrentDayScaleDownEase = Ease.Linear;

    /// <summary>
    /// Screen logic: the backing component supplies serialized views and tween settings, while the
    /// models hold the streak, coins and boxes.
    /// </summary>
    public class Init : DefaultScreen
    {
      const int SHOWN_DAYS = 5;
      const int MID_DAY_INDEX = 2;

      readonly DailyRewards backing;
      readonly FKRsStateModel gameModel;
      readonly GameCoinsView.Init gameCoinsView;
      readonly BuyBoxButton.Init buyBoxButton;

      readonly IObserver<ScreenEvent> eventStream;
      /// <summary>
      /// Saved so reinit can undo the scale-to-zero that the claim animation applies to the whole
      /// panel.
      /// </summary>
      readonly Vector3 originalTransformScale;
      DailyRewardsModel dailyRewardsModel => gameModel.dailyRewardsModel;
      GameCoinsModel gameCoinsModel => gameModel.gameCoins;
      GameFreeBoxesModel gameFreeBoxesModel => gameModel.gameFreeBoxes;
      readonly Option<SoundInfo> getBackForMoreCoinsSound;
      Audio coinCollectAudio;

      public override bool recordInHistory => false;
      public override bool backButtonEnabled => false;
      public override GameObject gameObject => backing.gameObject;

      /// <summary>
      /// Pushed by handleBack and joined with the collect button's clicks, so pressing back also
      /// claims the reward.
      /// </summary>
      readonly Subject<Unit> backButtonClicked = new Subject<Unit>();

      readonly List<DailyRewardBinding> days = new List<DailyRewardBinding>();
      /// <summary>
      /// Count-up timers started once coin animations finish; onUpdate ticks them each frame and
      /// removes the finished ones.
      /// </summary>
      readonly List<TimerData> countUpTimers = new List<TimerData>();

      /// <summary>
      /// Index into days of today's card, set by reinit; currentDay depends on reinit having filled
      /// days.
      /// </summary>
      int currentDayIndex;
      DailyRewardBinding currentDay => days[currentDayIndex];

      /// <summary>
      /// Fires after outro destroys today's card; updateForChangeScreen listens for it to leave the
      /// screen.
      /// </summary>
      readonly Subject<Unit> outroComplete = new Subject<Unit>();

      public Init
      (
        DailyRewards backing,
        FKRsStateModel gameModel,
        GameCoinsView.Init gameCoinsView,
        BuyBoxButton.Init buyBoxButton,
        Audio coinCollectAudio,
        IObserver<ScreenEvent> eventStream,
        Option<SoundInfo> getBackForMoreCoinsSound
      ) : base(ScreensEnum.DailyReward, null)
      {
        this.backing = backing;
        this.gameModel = gameModel;
        this.gameCoinsView = gameCoinsView;
        this.buyBoxButton = buyBoxButton;

        this.coinCollectAudio = coinCollectAudio;

        this.eventStream = eventStream;

        this.getBackForMoreCoinsSound = getBackForMoreCoinsSound;

        // Kept off until play has scaled the collect button in, so the button does not pulse while
        // it is hidden.
        backing.collectSinusoidScale.enabled = false;

        originalTransformScale = backing.transform.localScale;

        backing.onUpdate += onUpdate;
      }

      /// <summary>
      /// Must run before onEnter, because play and the claim code read the cards that reinit
      /// builds. The one-shot listener unblocks screen events and requests nextScreen only after
      /// outro completes. Returns this so calls can be chained.
      /// </summary>
      public Init updateForChangeScreen(IUsableScreen nextScreen)
      {
        reinit();

        outroComplete.subscribeForOneEvent(
          backing.gameObject.asDisposableTracker(),
          _ =>
          {
            _blockScreenEvents.value = false;
            eventStream.push(new ScreenEventChangeToScreen(nextScreen));
          }
        );

        return this;
      }

      public override void onEnter()
      {
        base.onEnter();
        play();
      }

      void reinit()
      {
        // Destroys cards left over from an earlier reinit; the Unity truthiness check skips cards
        // that are already destroyed.
        for (int i = 0, days_length = days.Count; i < days_length; ++i)
          if (days[i]) Object.Destroy(days[i].gameObject);
        days.Clear();
        countUpTimers.Clear();

        backing.transform.localScale = originalTransformScale;

        uint streakLength = dailyRewardsModel.streakLength;

        // Clamps a negative result of the int cast to zero.
        int lastDayBefore = Math.Max((int)streakLength - MID_DAY_INDEX, 0);

        // The coin tier index starts at lastDayBefore and rises with each coin day, so longer
        // streaks show higher tiers; Math.Min below pins it to the last tier.
        int rewardTier = lastDayBefore;
        int boxesRewardTier = 0;
        for (int i = 0; i < SHOWN_DAYS; ++i)
        {
          // Clones the card template under horizontalLine, once for each shown day.
          DailyRewardBinding newDay = backing.bindings.clone<DailyRewardBinding>(
            null, null, backing.horizontalLine
          );
          days.Add(newDay);
          // Example: with streakLength 3, lastDayBefore is 1, so the cards read Day 2 to Day 6 and
          // only i = 2 matches the streak, which makes the middle card today's card.
          int lastDayBeforeOffseted = i + lastDayBefore;
          int dayForShow = lastDayBeforeOffseted + 1;
          newDay.gameObject.SetActive(true);
          newDay.dayText.text = $"Day {dayForShow}";
          DailyRewardsModel.DailyReward rewardConfig = dailyRewardsModel.getDailyRewardByDay(dayForShow);
          newDay.checkmark.SetActive(streakLength > lastDayBeforeOffseted);

          if (streakLength == lastDayBeforeOffseted)
          {
            newDay.activeBackground.SetActive(true);
            currentDayIndex = i;
            // join together with subscribeForOneEvent means that whichever comes first, a collect
            // click or a back press, claims rewardConfig, and only once.
            backing.collect.onClick
              .join<Unit, Unit>(backButtonClicked)
              .subscribeForOneEvent(backing.gameObject.asDisposableTracker(), _ => onCollectClicked(rewardConfig));
          }

          newDay.passiveBackground.SetActive(streakLength != lastDayBeforeOffseted);

          // Iterating the left side runs the body only when the reward is coins.
          foreach (DailyRewardsModel.DailyReward.CoinReward coinReward in rewardConfig.reward.leftValue)
          {
            // Example: a rewardTier of 3 with five coin tiers shows tier 3, then tier 4, then
            // stays at tier 4.
            newDay.coinRewardTiers[Math.Min(rewardTier, newDay.coinRewardTiers.Count - 1)].SetActive(true);
            newDay.dayAmount.text = $"+ {coinReward.amount}";
            ++rewardTier;
          }

          if (rewardConfig.reward.isRight)
          {
            // Box days use their own tier counter, which starts at zero and is clamped to the last
            // box tier in the same way.
            newDay.boxesRewardTiers[Math.Min(boxesRewardTier, newDay.boxesRewardTiers.Count - 1)].SetActive(true);
            newDay.dayAmount.text = "Suprise Box!";
            ++boxesRewardTier;
          }
        }
      }

      /// <summary>
      /// Coin and box totals are saved at once, while viewCoins and viewBoxes, which the counters
      /// display, rise only when the flying animation finishes. Both branches claim through
      /// onRewardClaim and end in outro: coins once their count-up timer raises done, boxes after a
      /// fixed delay.
      /// </summary>
      void onCollectClicked(DailyRewardsModel.DailyReward rewardConfig)
      {
        Duration coinTransferAnimationDuration = 2.seconds();

        foreach (DailyRewardsModel.DailyReward.CoinReward coinReward in rewardConfig.reward.leftValue)
        {
          gameCoinsModel.savedCoins += coinReward.amount;

          onRewardClaim().onComplete(
            _ =>
            {
              gameCoinsView.setActive(true);

              (CoinTransferAnimation
                .spawnNewCoins(
                  15,
                  coinTransferAnimationDuration,
                  coinCollectAudio.some(),
                  currentDay.transform,
                  currentDay.coinTransferBinding.coinPool.pool,
                  () => gameCoinsView.iconPosition
                ))
                .subscribeForOneEvent(
                  backing.gameObject.asDisposableTracker(),
                  __ =>
                  {
                    TimerData timerData = new TimerData(
                      Ref.a(0),
                      coinReward.amount
                    );
                    // outro runs when this timer raises its done event.
                    timerData.done += outro;
                    countUpTimers.Add(timerData);

                    gameCoinsModel.viewCoins += coinReward.amount;
                  }
                );
            }
          );
        }

        foreach (DailyRewardsModel.DailyReward.BoxReward boxReward in rewardConfig.reward.rightValue)
        {
          int boxAmount = boxReward.amount;
          // Shows the box button first, because the boxes fly toward its position.
          buyBoxButton.isActive.value = true;
          gameFreeBoxesModel.savedBoxes += boxAmount;

          onRewardClaim().onComplete(
            _ =>
            {
              CoinTransferAnimation
                .spawnNewCoins(
                  boxAmount,
                  coinTransferAnimationDuration,
                  coinCollectAudio.some(),
                  currentDay.transform,
                  currentDay.coinTransferBinding.boxPool.pool,
                  () => buyBoxButton.transform.position
                )
                .subscribeForOneEvent(
                  backing.gameObject.asDisposableTracker(),
                  __ => { gameFreeBoxesModel.viewBoxes++; }
                );
              // outro is scheduled for the animation time plus half a second, not on the
              // animation's own event.
              ASync.WithDelay(coinTransferAnimationDuration + 500.millis(), outro);
            }
          );
        }
      }

      /// <summary>
      /// Records the claim in the model before animating; the returned future completes once
      /// today's card is in place.
      /// </summary>
      Future<Unit> onRewardClaim()
      {
        dailyRewardsModel.claimReward();

        return onRewardClaimAnimation();
      }

      Future<Unit> onRewardClaimAnimation() => Future<Unit>.async(promise =>
      {
        // Reparented out of the panel so the card stays visible while the panel scales to zero.
        currentDay.transform.SetParent(backing.transform.parent);
        currentDay.checkmarkBox.gameObject.SetActive(false);
        currentDay.checkmark.SetActive(false);
        backing.transform.DOScale(Vector3.zero, backing.scaleDownDuration).SetEase(backing.scaleDownEase);
        // The card is already in the middle slot, so nothing needs to move and the future
        // completes at once.
        if (currentDayIndex == MID_DAY_INDEX) { promise.complete(F.unit); }
        else
        {
          currentDay.transform
            .DOMove(days[MID_DAY_INDEX].transform.position, backing.moveDayToCenterDuration)
            .SetEase(backing.moveDayToCenterEase)
            .OnComplete(() => promise.complete(F.unit));
        }
      });

      /// <summary>
      /// Shrinks today's card, destroys it, and then signals outroComplete, which triggers the
      /// screen change.
      /// </summary>
      void outro()
      {
        currentDay.transform
          .DOScale(Vector3.zero, backing.outroCurrentDayScaleDownDuration)
          .SetEase(backing.outroCurrentDayScaleDownEase)
          .OnComplete(
            () =>
            {
              Object.Destroy(currentDay.gameObject);
              outroComplete.push(F.unit);
            });
      }

      /// <summary>
      /// Blocks screen events until the outro completes and hides the collect button. On the next
      /// frame it pops in today's checkmark, then the collect button, and finally starts the
      /// button's pulsing.
      /// </summary>
      void play()
      {
        _blockScreenEvents.value = true;
        backing.collectSinusoidScale.enabled = false;
        backing.collect.transform.localScale = Vector3.zero;

        getBackForMoreCoinsSound.playIfSet();

        // just a hack to wait just a little after entering screen
        ASync.NextFrame(() =>
        {
          currentDay.checkmark.transform.localScale = Vector3.zero;
          currentDay.checkmark.gameObject.SetActive(true);
          currentDay.checkmark.transform
            .DOScale(Vector3.one, 0.25f)
            .SetEase(Ease.InSine)
            .OnComplete(
              () =>
              {
                backing.collect.transform
                  .DOScale(Vector3.one, 0.25f)
                  .SetEase(Ease.InSine)
                  .OnComplete(() => backing.collectSinusoidScale.enabled = true);
              });
        });
      }

      void onUpdate()
      {
        // RemoveAll drops every timer whose update call returns true; the check skips the work
        // when no timers are active.
        if (countUpTimers.nonEmpty()) countUpTimers.RemoveAll(timer => timer.update());
      }

      /// <summary>
      /// Back never navigates directly: it feeds backButtonClicked, which claims the reward just as
      /// a collect click would, and reports the press as handled.
      /// </summary>
      public override bool handleBack()
      {
        backButtonClicked.push(F.unit);
        return true;
      }
    }
  }
}
