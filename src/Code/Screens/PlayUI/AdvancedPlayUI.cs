/*
 * Drives the in-level HUD for a car. On-screen buttons, controller actions, an optional tilt
 * widget and the device accelerometer are combined into a CarInput whenever any of them changes.
 * Car and level events (perfect run, head hits, flips, collected stars) are reflected into star
 * icons, animations, sounds and achievement views. All wiring happens in the Init constructor,
 * with every subscription tied to the backing GameObject, and a coroutine rewrites the timer text
 * each frame. The TIME achievement can only turn complete after completedLevel has recorded the
 * level time.
 */
using System;
using System.Collections;
using AdvancedInspector;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Forwarded;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using InControl;

namespace Assets.Code.Screens.PlayUI {
  public class AdvancedPlayUI : PlayUI {
    /// <summary>
    /// Minimum seconds between two played head-hit sounds; hits arriving sooner are silent.
    /// </summary>
    [UsedImplicitly] [SerializeField] float headHitSoundDelay;
    /// <summary>
    /// The tilt indicator's target x position is -tilt times this value.
    /// </summary>
    [UsedImplicitly] [SerializeField] float tiltIndicatorMaxOffset;
    [UsedImplicitly] [SerializeField] [NotNull] GameObject tiltControlsParent, keyControlsParent, perfectRun;
    [UsedImplicitly] [SerializeField] [NotNull] RectTransform tiltIndicator;
    [UsedImplicitly] [SerializeField] [NotNull] BackflipEffectBinding headCrashAnim, starFoundAnim;
    [UsedImplicitly] [SerializeField] [NotNull] Text timer;
    [UsedImplicitly] [SerializeField] [NotNull] UIDownUp leftButton, rightButton, leftButton2, rightButton2;
    /// <summary>
    /// Indices used below: 0 lights on level completion, 1 and 2 mirror the two achievements, 3
    /// mirrors the perfect run, so at least four entries are required.
    /// </summary>
    [UsedImplicitly] [SerializeField] [NotNull] SmallStarBinding[] stars;
    [UsedImplicitly] [SerializeField] [NotNull] AchievementInfoBinding achievement1, achievement2;

    // Sounds
    [UsedImplicitly] [SerializeField] [NotNull] SoundInfo headHitFirst, starCollectSound;
    [UsedImplicitly] [SerializeField] SoundInfoOption headHitOther;

    // Car input
    [UsedImplicitly] [SerializeField] [DontAllowSceneObject] DualButtonOption tiltPrefab;
    [UsedImplicitly] [SerializeField] Image[] goControllerImages;

    public class Init : PlayUI.Init {
      readonly AdvancedPlayUI backing;
      readonly PlayScreen.Init.LevelInit playScreen;
      readonly AdvancedCar car;
      readonly IRxRef<bool> tiltActive = RxRef.a(false);
      readonly WorldBinding.LevelAchievments achievements;
      /// <summary>
      /// levelCompleted and levelTime are written only by completedLevel and read by the TIME
      /// achievement check.
      /// </summary>
      bool levelCompleted;
      bool useAccelerometer;
      float levelTime;

      public Init(
        AdvancedPlayUI backing, PlayScreen.Init.LevelInit playScreen,
        AdvancedCar car,
        WorldBinding.LevelAchievments achievements,
        [CanBeNull] UnityOptionGraphicStyle graphicStyleOpt,
        PausePanelBinding pausePanel, IRxRef<bool> goEnabled,
        IRxRef<bool> tiltEnabled, IRxRef<bool> actionsEnabled
      ) : base(backing, car, graphicStyleOpt, pausePanel, actionsEnabled) {
        this.backing = backing;
        this.playScreen = playScreen;
        this.car = car;
        this.achievements = achievements;

        // When goEnabled is false, the controller images are toggled off and all four button
        // components are disabled.
        ControllerUIHelpers.enableImages(backing.gameObject, goEnabled, backing.goControllerImages);
        goEnabled.subscribe(backing.gameObject, enabled => {
          backing.leftButton.enabled = backing.rightButton.enabled = enabled;
          backing.leftButton2.enabled = backing.rightButton2.enabled = enabled;
        });

        // Right side drives forward: either on-screen object or any of the three player actions
        // presses it.
        var rightButton = new PlayUIButton(backing,
          new[] {backing.rightButton.gameObject, backing.rightButton2.gameObject},
          new[] {
            InputController.playerActions.rightTrigger, InputController.playerActions.a,
            InputController.playerActions.upKey
          }
        );
        var leftButton = new PlayUIButton(backing,
          new[] { backing.leftButton.gameObject, backing.leftButton2.gameObject },
          new[] {
            InputController.playerActions.leftTrigger, InputController.playerActions.b,
            InputController.playerActions.downKey
          }
        );
        // Down events map to true and up events to false, so the value holds the latest press
        // state and starts released.
        var carForward = rightButton.onDown.map(_ => true).join(rightButton.onUp.map(_ => false)).toRxVal(false);
        var carBackward = leftButton.onDown.map(_ => true).join(leftButton.onUp.map(_ => false)).toRxVal(false);
        // Sampled every frame and zero while the accelerometer setting is off; e.g. acceleration.x
        // of 0.25 gives -0.5.
        var accelerometer = Observable.everyFrame.map(_ => useAccelerometer ? -Input.acceleration.x * 2f : 0f);
        // If no tilt widget is created, a constant 0 stands in; the widget only reacts while not
        // paused and tiltEnabled is true.
        var keyTilt =
          createTilt(backing, backing.tiltPrefab, tiltEnabled, () => _pauseState.value != PauseState.PAUSED && tiltEnabled.value, backing.keyControlsParent.transform)
           .map(i => i.outputRx).getOrElse(RxVal.a(0f));
        // Both tilt sources are summed, e.g. accelerometer -0.5 plus key tilt 1 gives 0.5; no
        // clamping happens here.
        var tilt = accelerometer.zip(keyTilt, F.add2F).toRxVal(0f);
        // Any change in forward, backward or tilt builds a fresh CarInput and stores it in
        // _carInput.
        carForward.zip(
          carBackward, tilt,
          (forwards, backwards, finalTilt) => new CarInput(BaseCar.driveMode(forwards, backwards), finalTilt)
        ).subscribe(
          backing.gameObject, input => _carInput = input
        );

        // All stars start hidden and are lit only by the events handled below.
        foreach (var star in backing.stars) star.setActive(false);
        car.perfectRun.subscribe(backing.gameObject, val => {
          backing.perfectRun.SetActive(val);
          backing.stars[3].setActive(val);
          if (!val) {
            backing.headCrashAnim.runAnimations();
            backing.headHitFirst.playIfSet();
          }
        });
        
        // Any positive star count triggers the collect animation and sound.
        playScreen.achievementStars.subscribe(backing.gameObject, (stars) => {
          if(stars > 0) {
            backing.starFoundAnim.runAnimations();
            backing.starCollectSound.playIfSet();
          }
        });

        // Starting at float.MinValue makes the first head hit always pass the delay check. With a
        // delay of 0.5, hits at 1.0, 1.3 and 1.6 seconds play sounds at 1.0 and 1.6.
        float lastHeadHit = float.MinValue;
        car.headHit.subscribe(backing.gameObject, _ => {
          if (Time.time - lastHeadHit > backing.headHitSoundDelay) {
            foreach (var sound in backing.headHitOther.value) sound.play();
            lastHeadHit = Time.time;
          }
        });
        car.tilt.subscribe(backing.gameObject, setTilt);

        Settings.accelerometerControls.subscribe(backing.gameObject, setAccelerometer);

        // Each flip count or star count change recomputes both achievement views.
        car.backflips.subscribe(backing.gameObject, (a) => refreshAchievements());
        car.frontflips.subscribe(backing.gameObject, (a) => refreshAchievements());
        playScreen.achievementStars.subscribe(backing.gameObject, (a) => refreshAchievements());

        backing.StartCoroutine(ticker());
      }

      private void refreshAchievements() {
        refreshAchievement(achievements.achievement1, backing.stars[1], backing.achievement1);
        refreshAchievement(achievements.achievement2, backing.stars[2], backing.achievement2);
      }

      /// <summary>
      /// TIME compares the truncated level time, so 30.9 s meets a 30 s target, and it never
      /// completes before completedLevel. STAR leaves the text empty. Flip types show progress such
      /// as "3/5". Any other type throws.
      /// </summary>
      private void refreshAchievement(WorldBinding.Achievment achievement, SmallStarBinding star, AchievementInfoBinding view) {
        var completed = false;
        string text = "";
        switch(achievement.type) {
          case WorldBinding.AchievementType.TIME:
            if(levelCompleted) completed = (int) levelTime <= achievement.value;
            text = LevelFinishedScreenAdvanced.Init.timeFormat(achievement.value, false);
            break;
          case WorldBinding.AchievementType.STAR:
            completed = playScreen.achievementStars.value >= 1;
            break;
          case WorldBinding.AchievementType.BACKFLIPS:
            completed = car.backflips.value >= (achievement.value);
            text = string.Format("{0}/{1}", car.backflips.value, achievement.value);
            break;
          case WorldBinding.AchievementType.FRONTFLIPS:
            completed = car.frontflips.value >= (achievement.value);
            text = string.Format("{0}/{1}", car.frontflips.value, achievement.value);
            break;
          default:
            throw new ArgumentOutOfRangeException();
        }

        // A completed achievement hides its text and shows the check mark and its star instead.
        view.text.text = text;
        view.setIconAchievement(achievement.type);
        view.text.enabled = !completed;
        view.checkActive.SetActive(completed);
        star.setActive(completed);
      }

      /// <summary>
      /// Lights the first star and re-evaluates achievements now that the TIME check has a recorded
      /// time.
      /// </summary>
      public override void completedLevel(float time) {
        levelCompleted = true;
        levelTime = time;
        backing.stars[0].setActive(true);
        refreshAchievements();
      }

      /// <summary>
      /// Never finishes on its own; it runs for as long as the backing component keeps its
      /// coroutines running.
      /// </summary>
      IEnumerator ticker() {
        while (true) {
          backing.timer.text = LevelFinishedScreenAdvanced.Init.timeFormat(playScreen.levelPlayTime, true);
          yield return null;
        }
      }

      /// <summary>
      /// The accelerometer setting swaps which control set is visible.
      /// </summary>
      private void setAccelerometer(bool val) {
        useAccelerometer = val;
        backing.tiltControlsParent.SetActive(val);
        backing.keyControlsParent.SetActive(!val);
        tiltActive.value = !val;
      }

      /// <summary>
      /// Eases only the x position toward its target by deltaTime * 7 per frame; at 60 fps that
      /// covers about 12% of the remaining distance each frame.
      /// </summary>
      void setTilt(float tilt) {
        var pos = backing.tiltIndicator.anchoredPosition;
        pos.x =
          Mathf.Lerp(pos.x, -tilt * backing.tiltIndicatorMaxOffset, Time.deltaTime * 7);
        backing.tiltIndicator.anchoredPosition = pos;
      }
    }
  }
}
