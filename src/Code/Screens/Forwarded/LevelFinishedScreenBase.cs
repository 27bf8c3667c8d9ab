/*
 * Runs the end-of-level screen: it shows a won or lost panel, then scales the matching buttons in
 * one after another and reports each button press as a screen event. A subclass supplies
 * createScreen and the home event. The Init constructor wires the button clicks once.
 * prepareForShowing must then run before each showing, because it hides every button and records
 * whether this is the first play and whether the level was won. The show methods later read that
 * record to choose which buttons to reveal, and they also push interstitial and rate-us requests
 * to subscribers.
 */
using System;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Utils;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Concurrent;
using JetBrains.Annotations;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.animations;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Serialization;
using Object = UnityEngine.Object;

namespace Assets.Code.Screens.Forwarded {
  /// <summary>
  /// Every serialized reference below is assigned on the prefab. The win and lose variants of a
  /// button are separate objects, so each panel can hold its own copy.
  /// </summary>
  public abstract class LevelFinishedScreenBase : ScreenBehaviour {
    #pragma warning disable 649 // these come from the prefab
    [SerializeField, NotNull, FormerlySerializedAs("restart")]
    protected UIClickForwarder restartOnWin;
    [SerializeField, NotNull, FormerlySerializedAs("restart2")]
    protected UIClickForwarder restartOnLose;
    [SerializeField, NotNull, FormerlySerializedAs("home")]
    protected UIClickForwarder homeOnWin;
    [SerializeField, NotNull, FormerlySerializedAs("home2")]
    protected UIClickForwarder homeOnLose;
    [SerializeField, NotNull]
    protected UIClickForwarder next;
    [SerializeField, NotNull]
    protected UIClickForwarder continueOnWin;
    [SerializeField, NotNull]
    protected UIClickForwarder continueOnLose;
    [SerializeField, NotNull]
    private GameObject wonGO;
    [SerializeField, NotNull]
    private GameObject lostGO;
    #pragma warning restore 649

    public abstract Init createScreen(
      IObserver<ScreenEvent> eventStream, WorldModel world, IGameSpecificConfig config,
      GameConfigCommon commonConfig, LORVARELAnalytics analytics,
      Option<GameCoinsModel> coinsModelOpt,
      Option<SoundInfo> watchAdToGetMoreCoinsSound, Future<LORVARELAds> adsF,
      CarMaterialFactory carMaterialFactory
    );

    /// <summary>
    /// Wraps the prefab component as a screen and owns the observable streams that other code
    /// subscribes to, to show ads, the rate-us prompt or a new car.
    /// </summary>
    public abstract class Init : DefaultScreen {
      private readonly LevelFinishedScreenBase backing;
      protected Future<LORVARELAds> adsF;
      private State state;

      /// <summary>
      /// Reads the GameObject through optInvoke on backing rather than directly.
      /// </summary>
      public override GameObject gameObject => backing.optInvoke(a => a.gameObject);
      
      public IObservable<Unit> showInterstitial { get => _showInterstitial; }
      public IObservable<Unit> showRateUs { get => _showRateUs; }
      public IObservable<CarsSkinModel> selectNewCar { get => _selectNewCar; }
      readonly Subject<Unit> _showInterstitial = new Subject<Unit>();
      readonly Subject<Unit> _showRateUs = new Subject<Unit>();
      protected readonly Subject<CarsSkinModel> _selectNewCar = new Subject<CarsSkinModel>();

      /// <summary>
      /// Every subscription is tied to backing.gameObject, so it lives as long as the prefab
      /// instance.
      /// </summary>
      protected Init(
        LevelFinishedScreenBase backing, IObserver<ScreenEvent> eventStream,
        Future<LORVARELAds> adsF
      ) : base(ScreensEnum.LevelFinished) {
        this.backing = backing;
        this.adsF = adsF;
        // When TestingShortcuts is enabled, pressing R on any frame counts as a restart click.
        // Otherwise the stream is empty and adds nothing.
        var keyboardRestart =
          TestingShortcuts.enabled 
            ? Observable.everyFrame.filter(_ => Input.GetKeyDown(KeyCode.R))
            : Observable<Unit>.empty;
        // Both restart buttons and the keyboard stream merge into one restart event, so it does
        // not matter which panel's button was pressed.
        backing.restartOnWin.onClick
          .joinDiscard(backing.restartOnLose.onClick)
          .joinDiscard(keyboardRestart)
          .subscribe(
            backing.gameObject, _ => eventStream.push(ScreenEventRestartClicked.instance)
          );
        backing.next.onClick.subscribe(
          backing.gameObject, _ => eventStream.push(ScreenEventNextLevelClicked.instance)
        );
        backing.homeOnWin.onClick.join(backing.homeOnLose.onClick).subscribe(
          backing.gameObject, _ => eventStream.push(onHomeClicked)
        );
        backing.continueOnWin.onClick.join(backing.continueOnLose.onClick).subscribe(
          backing.gameObject, _ => eventStream.push(ScreenEventContinueClicked.instance)
        );
      }

      /// <summary>
      /// Must be called before showButtons or showInterstitialAndButtonsAndRateUs. Until then state
      /// is the default struct, which reads as a regular, lost level.
      /// </summary>
      public virtual void prepareForShowing(
        LevelId levelId, LevelCompletedData data, Option<AdvancedLevelResult> advancedResult,
        bool firstPlayExperience
      ) {
        backing.wonGO.SetActive(data.won);
        backing.lostGO.SetActive(!data.won);
        // With active false, setButtonsActive hides every button whatever the first-play flag is,
        // so nothing shows until the animation step.
        setButtonsActive(firstPlayExperience, active: false);
        state = new State(firstPlayExperience, data.won);
      }

      protected abstract ScreenEvent onHomeClicked { get; }

      private struct State {
        public readonly bool firstPlayerExperience;
        public readonly bool won;

        public State(bool firstPlayerExperience, bool won) {
          this.firstPlayerExperience = firstPlayerExperience;
          this.won = won;
        }
      }

      #region Button utility methods

      /// <summary>
      /// Uses the flags saved by prepareForShowing. The returned future completes once the last
      /// button has finished scaling in.
      /// </summary>
      protected Future<Unit> showButtons() => activateButtons(state.firstPlayerExperience, state.won);

      /// <summary>
      /// Requests the ad first, then the rate-us dialog, then starts the button animation. It
      /// returns only the animation's future.
      /// </summary>
      protected Future<Unit> showInterstitialAndButtonsAndRateUs() {
        showInterstitialAd();
        showRateUsDialog();
        return showButtons();
      }

      protected void showInterstitialAd() => _showInterstitial.push(F.unit);
      protected void showRateUsDialog() => _showRateUs.push(F.unit);

      /// <summary>
      /// The two flags split the buttons into two sets. For example, active true with first play
      /// false shows home, restart and next. Active true with first play true shows only the two
      /// continue buttons.
      /// </summary>
      private void setButtonsActive(bool firstPlayExperience, bool active) {
        var enabled = active && !firstPlayExperience;
        backing.homeOnWin.gameObject.SetActive(enabled);
        backing.homeOnLose.gameObject.SetActive(enabled);
        backing.restartOnWin.gameObject.SetActive(enabled);
        backing.restartOnLose.gameObject.SetActive(enabled);
        backing.next.gameObject.SetActive(enabled);

        var enabled2 = active && firstPlayExperience;
        backing.continueOnWin.gameObject.SetActive(enabled2);
        backing.continueOnLose.gameObject.SetActive(enabled2);
      }

      private Future<Unit> activateButtons(bool firstPlayExperience, bool won) {
        setButtonsActive(firstPlayExperience, active: true);
        return onButtonsActivated(firstPlayExperience, won);
      }

      /// <summary>
      /// Both continue buttons are active but start at scale zero. Only the one matching the
      /// outcome grows in and then pulses, so the other stays invisible.
      /// </summary>
      private Future<Unit> onFirstPlayExperienceButtonsActivated(bool won) {
        backing.continueOnWin.transform.localScale = Vector3.zero;
        backing.continueOnLose.transform.localScale = Vector3.zero;
        var forwarder = won ? backing.continueOnWin : backing.continueOnLose;
        return Future<Unit>.async(
          promise => animateIn(
            forwarder,
            () => {
              setSinScaleActive(forwarder, true);
              promise.complete(F.unit);
            }
          )
        );
      }

      /// <summary>
      /// Each animateIn starts in the previous one's callback. A won level therefore reveals home,
      /// then restart, then next, about 0.45 s in all, and next pulses. A lost level reveals home,
      /// then restart, and restart pulses.
      /// </summary>
      private Future<Unit> onRegularButtonsActivated(bool won) {
        backing.homeOnWin.transform.localScale = Vector3.zero;
        backing.homeOnLose.transform.localScale = Vector3.zero;
        backing.restartOnWin.transform.localScale = Vector3.zero;
        backing.restartOnLose.transform.localScale = Vector3.zero;
        backing.next.transform.localScale = Vector3.zero;

        return Future<Unit>.async(promise => {
          if (won) {
            animateIn(backing.homeOnWin, () => animateIn(backing.restartOnWin, () =>
              animateIn(backing.next, () => {
                setSinScaleActive(backing.next, true);
                promise.complete(F.unit);
              })
            ));
          }
          else {
            animateIn(backing.homeOnLose, () => animateIn(backing.restartOnLose, () => {
              setSinScaleActive(backing.restartOnLose, true);
              promise.complete(F.unit);
            }));
          }
        });
      }

      /// <summary>
      /// Every pulse is switched off before the animation starts, so a pulse left on by an earlier
      /// showing does not carry over.
      /// </summary>
      private Future<Unit> onButtonsActivated(bool firstPlayExperience, bool won) {
        setSinScaleActive(backing.next, false);
        setSinScaleActive(backing.restartOnLose, false);
        setSinScaleActive(backing.continueOnWin, false);
        setSinScaleActive(backing.continueOnLose, false);

        return firstPlayExperience ? 
          onFirstPlayExperienceButtonsActivated(won)
        :
          onRegularButtonsActivated(won);
      }

      /// <summary>
      /// Grows the button from its current scale to full size over 0.15 s. The optional callback
      /// chains the next step.
      /// </summary>
      private static void animateIn(UIClickForwarder button, TweenCallback onComplete = null) {
        var tween = button.transform.DOScale(Vector3.one, 0.15f);
        if (onComplete != null) tween.OnComplete(onComplete);
        tween.Play<Tweener>();
      }

      /// <summary>
      /// The loop runs once for each SinusoidScale component returned, so a button without one is
      /// left unchanged.
      /// </summary>
      private static void setSinScaleActive(UIClickForwarder button, bool enabled) {
        foreach (var scale in button.gameObject.GetComponentSafe<SinusoidScale>())
          scale.enabled = enabled;
      }
      #endregion
    }
  }
}
