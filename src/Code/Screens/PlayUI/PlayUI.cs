/*
 * Builds the in-race overlay on top of a scene-side PlayUI component, whose Init constructor wires
 * every subscription once against the backing GameObject. Pausing flips a reactive pause state,
 * holds game time through a time-scale multiplier and animates the pause panel out of the pause
 * button; resuming plays the same animation in reverse and only then lets time run again. Trick
 * pop-ups and sounds follow the car's flip and wheelie streams. PlayUIButton merges touch events
 * with polled controller actions into one set of down, up and click streams.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Screens.Bindings;
using Assets.Code.Utils;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.gradient;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.unity_serialization;
using com.beltelor.LORVARELLib.Utilities;
using com.beltelor.LORVARELGame.Components.Controller;
using DG.Tweening;
using InControl;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using static com.beltelor.LORVARELGame.Components.Controller.InputController;

namespace Assets.Code.Screens.PlayUI {
  public abstract class PlayUI : MonoBehaviour {
    [SerializeField, NotNull] private TricksBindingOption tricksBindingOpt;
    [SerializeField, NotNull] private UIClickForwarder pauseButton;
    [AdvancedInspector.Help(AdvancedInspector.HelpType.Comment, "Game objects that are shown when actions are on and controller is connected.")]
    [SerializeField, NotNull] private Image[] controllerActionImages;
    [SerializeField, NotNull, AdvancedInspector.Help(AdvancedInspector.HelpType.Comment, "Game objects that are shown when actions are on.")]
    private GameObject[] actionGOs;

    public enum PauseState: byte { PLAYING, PAUSED }

    /// <summary>
    /// Holds the pause state and the running pause tweens' settings; _carInput starts with no drive
    /// mode and subclasses may replace it through the virtual carInput.
    /// </summary>
    public class Init {
      public virtual CarInput carInput => _carInput;
      protected CarInput _carInput = new CarInput(BaseCar.DriveMode.Nothing, 0);
      public PlayUIButton restart { get; }
      public UIClickForwarder home { get; }
      public IRxVal<PauseState> pauseState => _pauseState;
      public GameObject pauseButtonGO => backing.pauseButton.gameObject;
      protected readonly RxRef<PauseState> _pauseState = RxRef.a(PauseState.PLAYING);

      /// <summary>
      /// Switched on by pause() and off by resume(); the pause tweens call SetUpdate(true), so they
      /// still play while time is held.
      /// </summary>
      private readonly TimeScaleMultiplier stopTime = TimeScaleMultiplier.a(0, false);
      private readonly PlayUI backing;
      private readonly PausePanelBinding pausePanel;
      private readonly float pauseTintAlpha;
      private readonly Vector3 pausePanelPos;

      public Init(
        PlayUI backing, BaseCar car, UnityOptionGraphicStyle graphicStyleOpt, PausePanelBinding pausePanel, IRxVal<bool> actionsEnabled
      ) {
        #region Pause

        this.backing = backing;
        this.pausePanel = pausePanel;
        pausePanel.gameObject.SetActive(false);
        // The tint's alpha and the panel's position are read once here, before any animation, and
        // serve as the resting "shown" values that animatePause fades and moves back to.
        pauseTintAlpha = pausePanel.tint.color.a;
        pausePanelPos = pausePanel.panel.position;

        ControllerUIHelpers.enableImages(backing.gameObject, actionsEnabled, backing.controllerActionImages);
        actionsEnabled.subscribe(backing.gameObject, enabled => {
          foreach (var g in backing.actionGOs) {
            g.SetActive(enabled);
          }
        });

        restart = new PlayUIButton(
          mono: backing, objects: new[] { pausePanel.restart.gameObject }, actions: new[] { playerActions.reset }
        );
        // The pause button toggles, so the same button both pauses and resumes.
        backing.pauseButton.onClick.subscribe(backing.gameObject, _ => togglePause());

        home = pausePanel.home;
        // The close button is optional; without one its stream is empty, and resume, close and a
        // tap on the tint all resume with animation.
        pausePanel.close.value.fold(() => Observable<Unit>.empty, close => close.onClick)
        .joinAll(
          new[] { pausePanel.resume.onClick, pausePanel.tint.uiClick() }
        ).subscribe(backing.gameObject, _ => resume(animate: true));

        // Restart and home skip the animation so the panel vanishes and time runs at once before
        // the scene changes.
        restart.onClick.join(home.onClick)
        .subscribe(backing.gameObject, _ => resume(animate: false));

        #endregion

        #region Tricks

        // Nothing is wired when the tricks binding is absent; when a graphic style is missing the
        // pop-ups are hidden and their events are never subscribed.
        foreach (var tricks in backing.tricksBindingOpt.value) {
          if (graphicStyleOpt.value.isSome) {
            var tricksGraphicsStyle = graphicStyleOpt.value.get;

            styleGameObjectWithGradientAndOutline(
              tricks.backFlipAnim.iconAnim.gameObject, tricksGraphicsStyle
            );
            styleGameObjectWithGradientAndOutline(
              tricks.backFlipAnim.textGraphic.gameObject, tricksGraphicsStyle
            );
            styleGameObjectWithGradientAndOutline(
              tricks.frontFlipAnim.iconAnim.gameObject, tricksGraphicsStyle
            );
            styleGameObjectWithGradientAndOutline(
              tricks.frontFlipAnim.textGraphic.gameObject, tricksGraphicsStyle
            );
            styleGameObjectWithGradientAndOutline(
              tricks.wheelieAnim.gameObject, tricksGraphicsStyle
            );

            // Only cars with wheels report flips and wheelies, so other cars get styled but silent
            // trick graphics.
            foreach (var carWheels in F.opt(car as BaseCarWithWheels)) {
              carWheels.flipPerformed.subscribe(backing.gameObject, t => {
                // The first tuple item tells a back flip from a front flip.
                var isBack = t._1;
                if (isBack) {
                  tricks.backFlipAnim.runAnimations();
                  tricks.backFlipSound.playIfSet();
                } else {
                  tricks.frontFlipAnim.runAnimations();
                  tricks.frontFlipSound.playIfSet();
                }
              });

              carWheels.wheelieState.subscribe(backing.gameObject, state => {
                // Any wheelie direction shows the same pop-up; each new wheelie state event
                // re-activates it and restarts its tween from the start without its delay, and any
                // other state hides it.
                if (state == BaseCar.WheelieState.BACK || state == BaseCar.WheelieState.FRONT) {
                  tricks.wheelieAnim.gameObject.SetActive(true);
                  tricks.wheelieAnim.DORestart(false);
                  tricks.wheelieSound.playIfSet();
                } else {
                  tricks.wheelieAnim.gameObject.SetActive(false);
                }
              });
            }
          } else {
            tricks.container.SetActive(false);
          }
        }

        #endregion
      }

      /// <summary>
      /// EnsureComponent keeps the call repeatable: an existing gradient or outline on the object
      /// is reused and overwritten rather than duplicated.
      /// </summary>
      static void styleGameObjectWithGradientAndOutline(
        GameObject go, GraphicStyle tricksGraphicsStyle
      ) {
        var gradient = go.EnsureComponent<GradientMultiply>();
        gradient.topColor = tricksGraphicsStyle.graphicColor;
        gradient.bottomColor = tricksGraphicsStyle.gradientColor;

        var outline = go.EnsureComponent<SuperOutline>();
        outline.effectDistance = new Vector2(5, 5);
        outline.count = 20;
        outline.effectColor = tricksGraphicsStyle.outlineColor;
      }

      /// <summary>
      /// Returns None when no tilt prefab is set, in which case no controller images or enable
      /// subscription are created.
      /// </summary>
      protected static Option<DualButtonModule.Init> createTilt(
        MonoBehaviour backing, DualButtonOption tiltPrefab, IRxRef<bool> tiltEnabled, Fn<bool> tiltActive,
        Transform uiPositionTransform
      ) {
        var tiltModule = tiltPrefab.value.map(module => {
          var instantiatedModule = Instantiate(module, uiPositionTransform);
          // Being first among its new parent's children makes the tilt module draw beneath the
          // other UI children there.
          instantiatedModule.transform.SetAsFirstSibling();
          return instantiatedModule;
        });
        var tiltInitOpt = tiltModule.fold(
          () => Option<DualButtonModule.Init>.None,
          module => new DualButtonModule.Init(
            backing, module, new[] { playerActions.left }, new[] { playerActions.right }, tiltActive
          ).some()
        );

        foreach (var i in tiltInitOpt)
          ControllerUIHelpers.enableImages(backing.gameObject, tiltEnabled, i.backing.controllerTiltImages);

        foreach (var tiltInit in tiltInitOpt)
          tiltEnabled.subscribe(backing.gameObject, enabled => { tiltInit.enableButtons(enabled); });

        return tiltInitOpt;
      }

      /// <summary>
      /// Always reports the back press as handled, so back never leaves the screen directly; it
      /// only pauses or resumes.
      /// </summary>
      public bool handleBack() {
        togglePause();
        return true;
      }

      public virtual void completedLevel(float totalTime) { }

      void togglePause() {
        if (_pauseState.value == PauseState.PAUSED) resume(animate: true);
        else if (_pauseState.value == PauseState.PLAYING) pause();
      }

      /// <summary>
      /// Guarded by state so a second pause while paused does not restart the animation or re-stop
      /// time.
      /// </summary>
      void pause() {
        if (_pauseState.value == PauseState.PLAYING) {
          _pauseState.value = PauseState.PAUSED;
          stopTime.active = true;
          pausePanel.gameObject.SetActive(true);
          animatePause(true, F.none<Action>());
        }
      }

      /// <summary>
      /// With animate true, time is released only in the tween's completion callback, so the game
      /// stays frozen until the panel has shrunk back into the button.
      /// </summary>
      void resume(bool animate) {
        if (_pauseState.value == PauseState.PAUSED) {
          _pauseState.value = PauseState.PLAYING;

          if (animate) animatePause(false, F.some<Action>(() => stopTime.active = false));
          else {
            pausePanel.gameObject.SetActive(false);
            stopTime.active = false;
          }
        }
      }

      /// <summary>
      /// Both directions share one routine: in, the panel starts at the pause button at scale 0
      /// with a clear tint and goes to its stored position, scale 1 and stored alpha; out, it runs
      /// the reverse. For example, a stored alpha of 0.6 fades 0 to 0.6 over 0.15 s going in.
      /// </summary>
      void animatePause(bool animateIn, Option<Action> onAnimationComplete) {
        // Activated even when animating out, so a panel hidden by a non-animated resume can still
        // play the outro.
        pausePanel.gameObject.SetActive(true);
        // Tweens from an earlier animation are dropped unfinished so their callbacks never run.
        pausePanel.tint.DOKill();
        pausePanel.panel.DOKill();
        var pauseButtonPosition = backing.pauseButton.transform.position;
        pausePanel.tint.gameObject.SetActive(true);

        // Start values are forced before each tween so an interrupted earlier animation cannot
        // leave a wrong starting alpha, position or scale.
        pausePanel.tint.applyAlpha(animateIn ? 0 : pauseTintAlpha);
        pausePanel.tint
          .DOFade(animateIn ? pauseTintAlpha : 0, .15f)
          .SetUpdate(true)
          .OnComplete(() => pausePanel.tint.gameObject.SetActive(animateIn));

        pausePanel.panel.transform.position = animateIn ? pauseButtonPosition : pausePanelPos;
        pausePanel.panel.transform
        .DOMove(animateIn ? pausePanelPos : pauseButtonPosition, 0.2f)
        .SetUpdate(true)
        .SetEase(Ease.InOutQuad);

        pausePanel.panel.localScale = animateIn ? Vector3.zero : Vector3.one;
        pausePanel.panel
        .DOScale(animateIn ? 1 : 0, 0.2f)
        .SetUpdate(true)
        .SetEase(Ease.InOutQuad)
        .OnComplete(() => {
          // The whole panel is deactivated only after the scale tween ends; the tint hides itself
          // in its own shorter fade callback.
          if (!animateIn)
            pausePanel.gameObject.SetActive(false);

          foreach (var action in onAnimationComplete)
            action();
        });
      }
    }

    /// <summary>
    /// Presents one logical button made of several UI objects plus controller actions, exposing
    /// merged down, up and click streams.
    /// </summary>
    public class PlayUIButton {
      private readonly ImmutableList<Option<UIDownScaleWithSound>> uiDownScales;
      private readonly ImmutableList<Option<UIRotation>> uiRotations;
      private readonly ImmutableList<UIDownUpForwarder> downUpForwarders;
      private readonly Fn<bool> isActive;

      public readonly IObservable<Unit> onUp;
      public readonly IObservable<Unit> onDown;
      public readonly IObservable<Unit> onClick;
      public IList<PlayerAction> actions;
      private bool isControllerDown = false;

      public PlayUIButton(MonoBehaviour mono,
                          ICollection<GameObject> objects,
                          IList<PlayerAction> actions,
                          IList<Fn<bool>> others = null,
                          Fn<bool> isActive = null) {
        this.actions = actions;
        // With no predicate the button is always active.
        isActive = isActive ?? (() => true);
        this.isActive = isActive;
        others = others ?? ImmutableList<Fn<bool>>.Empty;

        var onControllerUp = new Subject<Unit>();
        var onControllerDown = new Subject<Unit>();

        downUpForwarders = objects
          .Select(go => go.EnsureComponent<UIDownUpForwarder>())
          .ToImmutableList();

        var clickDowns = downUpForwarders.Select(forwarder => forwarder.onDown).ToList();
        // Downs and clicks are dropped while inactive, but ups are not filtered, so a press that
        // began while active still reports its release.
        var mouseDowns = clickDowns.joinAll().filter(_ => isActive());

        var clickUps = downUpForwarders.Select(go => go.onUp).ToList();
        var mouseUps = clickUps.joinAll();

        // Clicks come from a separate click forwarder added to each object, not from the down and
        // up forwarders.
        var clicks = objects.Select(go => go.EnsureComponent<UIClickForwarder>().onClick).ToList();
        var mouseClicks = clicks.joinAll().filter(_ => isActive());

        uiDownScales = objects
          .Select(go => F.opt(go.GetComponent<UIDownScaleWithSound>()))
          .ToImmutableList();
        uiRotations = objects
          .Select(go => F.opt(go.GetComponent<UIRotation>()))
          .ToImmutableList();

        onUp = mouseUps.join(onControllerUp);
        onDown = mouseDowns.join(onControllerDown);
        // A controller press counts as a click on its release, matching a touch click finishing on
        // pointer up.
        onClick = mouseClicks.join(onControllerUp);

        // Controller input is polled every frame and turned into edges: isControllerDown remembers
        // the last state so down and up each fire once per press, not every held frame.
        ASync.EveryFrame(mono, () => {
          var pressed = isActive() && (
            this.actions.anyGCFree(a => a) || others.anyGCFree(a => a())
          );
          if (pressed) {
            if (!isControllerDown) {
              onControllerDown.push(F.unit);
              isControllerDown = true;
              simulateUITouch(isControllerDown);
            }
          } else {
            if (isControllerDown) {
              onControllerUp.push(F.unit);
              isControllerDown = false;
              simulateUITouch(isControllerDown);
            }
          }
          return true;
        });
      }

      /// <summary>
      /// True while any touch forwarder or the controller holds it, but always false when the
      /// button is inactive.
      /// </summary>
      public bool isDown => isActive() && (downUpForwarders.anyGCFree(f => f.isDown) || isControllerDown);

      /// <summary>
      /// Mirrors a controller press onto the objects' press-scale and rotation effects so
      /// controller use looks like a touch; disabled effects are left alone.
      /// </summary>
      private void simulateUITouch(bool isDown) {
        foreach (var downScaleOption in uiDownScales) {
          foreach (var downScale in downScaleOption) {
            if (downScale.isActiveAndEnabled)
              if (isDown) downScale.pointerDown();
              else downScale.pointerUp();
          }
        }

        foreach (var rotationOption in uiRotations) {
          foreach (var rotation in rotationOption) {
            if (rotation.isActiveAndEnabled)
              rotation.rotate = isDown;
          }
        }
      }
    }
  }
}
