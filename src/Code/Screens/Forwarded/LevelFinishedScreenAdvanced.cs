/*
 * Fills the level-finished screen with the advanced result: star states, achievement texts and
 * checkmarks, run and best times, level labels and a new-record badge. prepareForShowing drives
 * everything. A shared starDelay counter is bumped by each newly earned star and by a new record,
 * which staggers the delayed animations so they play one after another. A won level waits for
 * those animations before showing the interstitial, buttons and rate prompt, while a lost level
 * shows them at once.
 */
using System;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Events;
using com.beltelor.LORVARELGame.Analytics;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Data;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Forwarded {
  public class LevelFinishedScreenAdvanced : LevelFinishedScreenBase {
    // properties
    [SerializeField] StarWithParticlesBinding star1, star2, star3, specialStar;

    [SerializeField] AchievementInfoEndLevelBinding achievement1, achievement2, achievement3;

    [SerializeField]
    Text timeText, bestTime, levelLabel, levelFailed;

    [SerializeField]
    Image newRecord;

    public override Init createScreen(
      IObserver<ScreenEvent> eventStream, WorldModel world, IGameSpecificConfig config, GameConfigCommon commonConfig, 
      LORVARELAnalytics analytics, Option<GameCoinsModel> coinsModelOpt, Option<SoundInfo> watchAdToGetMoreCoinsSound, 
      Future<LORVARELAds> adsF, CarMaterialFactory carMaterialFactory
    ) => new Init(this, eventStream, world, adsF);

    public class Init : LevelFinishedScreenBase.Init {
      /// <summary>
      /// Seconds between consecutive star or record animations, and also the duration of the
      /// new-record scale and fade.
      /// </summary>
      const float DELAY_BETWEEN_STARS = 0.4f;
      const float DELAY_AFTER_LAST_STAR = 1.5f;
      const float NEW_RECORD_DELAY = 1f;

      readonly LevelFinishedScreenAdvanced backing;
      readonly WorldModel world;
      readonly Sequence newRecordTween;
      int starDelay;

      public Init(LevelFinishedScreenAdvanced backing, IObserver<ScreenEvent> eventStream, WorldModel world, Future<LORVARELAds> adsF) :
        base(backing, eventStream, adsF) {
        this.backing = backing;
        this.world = world;

        // The third achievement row is always the perfect-run entry, so its text is set once here
        // instead of on each showing.
        this.backing.achievement3.text.text = "Perfect Run";

        var newRecord = backing.newRecord;
        // Built once, paused and never auto-killed, so every showing can Restart it. It activates
        // the badge and, over 0.4 s, scales it from 5 to 1 while fading alpha from 0 to 1.
        newRecordTween = DOTween.Sequence().Pause().SetAutoKill(false)
          .AppendCallback(() => newRecord.gameObject.SetActive(true))
          .Insert(0f, newRecord.transform.DOScale(1, DELAY_BETWEEN_STARS).SetEase(Ease.InQuint).ChangeStartValue(Vector3.one * 5))
          .Insert(0f, newRecord.DOFade(1, DELAY_BETWEEN_STARS).SetEase(Ease.Linear).ChangeStartValue(new Color(0, 0, 0, 0)));
      }

      protected override ScreenEvent onHomeClicked { get { return ScreenEventHomeClicked.instance; } }

      public override void prepareForShowing(
        LevelId levelId, LevelCompletedData data, Option<AdvancedLevelResult> advancedResult, bool firstPlayExperience
      ) {
        base.prepareForShowing(levelId, data, advancedResult, firstPlayExperience);

        foreach (var result in advancedResult) {
          // starDelay is needed so stars, PR, checkmarks are animated sequentially
          starDelay = 1;
          // Each GOT_NOW star schedules its animation at starDelay * 0.4 s and then increments
          // starDelay. For example, if only stars 1 and 3 are new, they animate at 0.4 s and 0.8
          // s, leaving starDelay at 3.
          doStarStuff(result.star1, backing.star1);
          doStarStuff(result.star2, backing.star2);
          doStarStuff(result.star3, backing.star3);
          doStarStuff(result.specialStar, backing.specialStar);

          var achievements = world.binding.getAchievements(levelId);

          backing.achievement1.text.text = achievements.achievement1.description();
          backing.achievement2.text.text = achievements.achievement2.description();

          // Achievement checkmarks follow star2, star3 and the special star; star1 has no
          // achievement row.
          setCheckmarks(backing.achievement1, result.star2);
          setCheckmarks(backing.achievement2, result.star3);
          setCheckmarks(backing.achievement3, result.specialStar);

          backing.achievement1.setIconAchievement(achievements.achievement1.type);
          backing.achievement2.setIconAchievement(achievements.achievement2.type);
          backing.achievement3.setIconPerfect();

          backing.timeText.text = timeFormat(data.time, true);
          backing.bestTime.text = "BEST " +  timeFormat(world.bestTime(levelId), true);
          backing.newRecord.gameObject.SetActive(false);
          if (result.newRecord) {
            // The badge follows the last star by an extra second, so with starDelay 3 it fires at
            // 3 * 0.4 + 1 = 2.2 s.
            ASync.WithDelay(starDelay * DELAY_BETWEEN_STARS + NEW_RECORD_DELAY, () =>
              newRecordTween.Restart(true));
            starDelay++;
          }
        }

        var level = (LevelNumber)levelId;
        backing.levelLabel.text = $"Level {level.value}";
        backing.levelFailed.text = $"Level {level.value} Failed";

        // starDelay is only reset inside the advancedResult loop, so with no result it keeps the
        // previous showing's value (0 the first time). For a win with starDelay 4, the follow-up
        // runs at 4 * 0.4 + 1.5 = 3.1 s.
        if (data.won) {
          ASync.WithDelay(starDelay * DELAY_BETWEEN_STARS + DELAY_AFTER_LAST_STAR,
            () => showInterstitialAndButtonsAndRateUs());
        } else {
          showInterstitialAndButtonsAndRateUs();
        }
      }

      static void setCheckmarks(AchievementInfoEndLevelBinding view, AdvancedLevelResult.StarState starState) {
        // At most one marker shows: the active check for a star earned this run, or the earlier
        // check for one earned before. Any other state hides both.
        view.checkActive.SetActive(starState == AdvancedLevelResult.StarState.GOT_NOW);
        view.checkGotPreviously.SetActive(starState == AdvancedLevelResult.StarState.GOT_BEFORE);
      }

      /// <summary>
      /// Rounds to whole tenths, then splits them into minutes, two-digit seconds and one tenth
      /// digit. For example, 75.34 gives 753 tenths, so the result is 1:15.3, or 1:15 without
      /// milliseconds.
      /// </summary>
      public static string timeFormat(float floatTime, bool milliseconds)
      {
        int tenths = Mathf.RoundToInt(floatTime*10);
        // insert the tenths part into the time string
        string tenthsText = milliseconds ? String.Format(".{0:D1}", tenths%10) : "";
        return String.Format("{0}:{1:D2}{2}", tenths / (10*60), (tenths/10)%60, tenthsText);
      }

      void doStarStuff(AdvancedLevelResult.StarState starState, StarWithParticlesBinding go) {
        // needed for level restart
        go.setActive(starState == AdvancedLevelResult.StarState.GOT_BEFORE);
        if (starState == AdvancedLevelResult.StarState.GOT_NOW) {
          // The post-increment means this star uses the current starDelay and the next new star
          // waits one step longer.
          ASync.WithDelay(starDelay++ * DELAY_BETWEEN_STARS, go.animate);
        }
      }
    }
  }
}
