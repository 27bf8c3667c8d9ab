// The game's level-finished screen with stars and times: the steps its variants chain into a workflow.
using System;
using System.Collections.Generic;
using Assets.Code.Models;
using Assets.Code.Screens.LevelFinish;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Forwarded {
  public abstract class LevelFinishedScreen : LevelFinishedScreenBase {
    [SerializeField] GameObject completeScreen, failedScreen, background, starsParent;
    [SerializeField] GameObject[] stars = new GameObject[0];
    [SerializeField] Text timeText, bestTimeText;
    [SerializeField] float delayBetweenStars = 0.4f;

    public new abstract class Init : LevelFinishedScreenBase.Init {
      readonly LevelFinishedScreen backing;
      readonly WorldModel world;
      // Runs the showing's steps; prepareForShowing sets it, onEnter starts it.
      protected Fn<Future<Unit>> workflow = () => Future.successful(F.unit);
      // Counter tweens, advanced every frame until done.
      protected readonly List<LinearTweenData> numbers = new List<LinearTweenData>();
      /// <summary>
      /// Stars to reveal; zero on a loss.
      /// </summary>
      int starCount;
      /// <summary>
      /// The world's best time in seconds, read in prepareForShowing.
      /// </summary>
      float bestTime;

      protected Init(
        LevelFinishedScreen backing, IObserver<ScreenEvent> eventStream, WorldModel world, Future<LORVARELAds> adsF
      ) : base(backing, eventStream, adsF) {
        this.backing = backing;
        this.world = world;
        // Runs for as long as the screen component exists; returning false stops the loop once it
        // is destroyed. RemoveAll drops each tween whose update reports it has reached its target
        // and called back.
        ASync.EveryFrame(() => {
          if (!backing) return false;
          numbers.RemoveAll(n => n.update(Time.deltaTime));
          return true;
        });
      }

      public override void prepareForShowing(
        LevelId levelId, LevelCompletedData data, Option<AdvancedLevelResult> advancedResult, bool firstPlayExperience
      ) {
        base.prepareForShowing(levelId, data, advancedResult, firstPlayExperience);
        // Drops unfinished tweens from a previous showing without running their callbacks.
        numbers.Clear();
        starCount = data.won ? data.stars : 0;
        bestTime = world.bestTime(levelId);
        // All stars start hidden so showStars can reveal them from none.
        foreach (var star in backing.stars) star.SetActive(false);
        setActive(backing.completeScreen, false);
        setActive(backing.failedScreen, false);
        setActive(backing.background, true);
      }

      /// <summary>
      /// Checked first because the serialized objects may be unassigned.
      /// </summary>
      static void setActive(GameObject go, bool active) { if (go) go.SetActive(active); }
      /// <summary>
      /// An already completed future, so each instant step fits a workflow chain.
      /// </summary>
      static Future<Unit> done => Future.successful(F.unit);

      protected Future<Unit> showCompleteScreen() {
        setActive(backing.completeScreen, true);
        setActive(backing.failedScreen, false);
        return done;
      }

      protected Future<Unit> showFailedScreen() {
        setActive(backing.completeScreen, false);
        setActive(backing.failedScreen, true);
        return done;
      }

      protected Future<Unit> hideBackground() {
        setActive(backing.background, false);
        return done;
      }

      protected Future<Unit> changeStarsState(bool active) {
        setActive(backing.starsParent, active);
        return done;
      }

      /// <summary>
      /// E.g. 75.5 seconds gives "1:15.50"; hours are not shown.
      /// </summary>
      static string time(float seconds) => TimeSpan.FromSeconds(seconds).ToString(@"m\:ss\.ff");

      protected Future<Unit> refreshTimers(LevelCompletedData data) {
        if (backing.timeText) backing.timeText.text = time(data.time);
        // The best time stays blank on a loss.
        if (backing.bestTimeText) backing.bestTimeText.text = data.won ? time(bestTime) : "";
        return done;
      }

      // Shows the earned stars one after another.
      protected Future<Unit> showStars() {
        // Capped by the star objects available, e.g. 3 earned with 2 objects shows 2.
        var count = Math.Min(starCount, backing.stars.Length);
        if (count == 0) return done;
        return Future<Unit>.async(p => {
          var shown = 0;
          // Starting at 0 shows the first star on the first frame; each later one waits
          // delayBetweenStars, e.g. with 0.4 and three stars at about 0, 0.4 and 0.8 s, and the
          // future completes as the last one appears.
          var next = 0f;
          ASync.EveryFrame(() => {
            if (!backing) return false;
            next -= Time.deltaTime;
            if (next > 0) return true;
            // Reveals the next star in array order.
            backing.stars[shown++].SetActive(true);
            next = backing.delayBetweenStars;
            if (shown < count) return true;
            p.complete(F.unit);
            return false;
          });
        });
      }
    }
  }
}
