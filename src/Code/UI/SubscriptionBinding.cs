/*
 * Declares the subscription window's serialized scene references, positions, timings, sounds and
 * accelerometer limits, and the state fields of its nested Init binder. Init also holds the
 * countdown coroutine, the banner position lookup and the public entry points. These are
 * setDisplayState, handleBack, authorize and the observables for the authorize and
 * already-subscribed clicks, all of which read or write the reactive refs that the Init
 * constructor subscribes to.
 */
using System;
using System.Collections;
using DG.Tweening;
using JetBrains.Annotations;
using Smooth.Dispose;
using UnityEngine;
using UnityEngine.Serialization;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.animations;
using com.beltelor.LORVARELLib.Components.Swiping;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Net;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.validations;
using com.beltelor.LORVARELLib.dispose;
using Assets.Code.Configuration;
using UnityEngine.UI;
using UnityEngine.Audio;
using System.Collections.Immutable;
using Assets.modules.module_sounds;
using Random = UnityEngine.Random;
using System.Collections.Generic;

namespace Assets.Code.UI {
  public partial class SubscriptionBinding : MonoBehaviour {
    /// <summary>
    /// Each state maps through targetYPos to closedYPos, minimalYPos or topVisibleYPos.
    /// </summary>
    public enum DisplayState : byte {
      Closed, Minimal, TopBarVisible,
    }

    [Header("References")]
    [SerializeField, NotNull] private UIClickForwarder subscribeOpenButton;
    [SerializeField, NotNull] private UIClickForwarder key;
    [SerializeField, NotNull] private UIClickForwarder closeClick;
    [SerializeField, NotNull] private UIClickForwarder authorizeButton;
    [SerializeField, NotNull] private UIClickForwarder openSubscriptionsButton;
    [SerializeField, NotNull] private UIClickForwarder alreadySubscribedButton;
    [SerializeField, NotNull] private Text timerText;
    [SerializeField, NotNull] private SwipeMonoBehaviour swipeListener;
    [SerializeField, NotNull, FormerlySerializedAs("expendableBanner")] private RectTransform expandableBanner;
    [SerializeField, NotNull] private RectTransform subButtonParent;
    [SerializeField, NotNull] private RectTransform moreGamesText;
    [SerializeField, NotNull] private RectTransform keyImage;
    [SerializeField, NotNull] private RectTransform keyChainImage;
    [SerializeField, NotNull] private Image clickBlocker;
    [SerializeField, NotNull] private Image closeImage;
    /// <summary>
    /// Only icons from index 1 onward receive xpromo logos; icons[0] is never replaced.
    /// </summary>
    [SerializeField, NotNull, NonEmpty] private SubscriptionWindowIconBinding[] icons;
    [SerializeField, NotNull] private Texture2D currentGameIcon;
    [SerializeField] private float keyAnimDuration = 6f;

    [Header("Animation data")]
    [SerializeField, NotNull] private AnimationCurve keyAnimCurve;
    [SerializeField, NotNull] private AnimationCurve subscriptionWindowAnimCurve;
    [SerializeField, NotNull] private SinusoidScale subscribeButtonScaleAnimation;
    [SerializeField] private float closedYPos;
    [SerializeField] private float minimalYPos;
    /// <summary>
    /// Anchored Y of the banner while expanded.
    /// </summary>
    [SerializeField] private float expandedYPos = 440;
    [SerializeField] private float topVisibleYPos;
    [SerializeField] private float screenSwitchAnimationTime;
    [SerializeField] private float textPositionVisible;
    [SerializeField] private float textPositionHidden;
    [SerializeField] private float animationTime = .6f;
    [SerializeField] private float authorizeButtonDelay;
    [SerializeField] private float iconsAnimationTimeOffset;
    [SerializeField] private float subButtonAnimationDuration;
    [SerializeField] private Ease subButtonEase;
    /// <summary>
    /// Relative offset for the idle bob, applied from the banner's current anchored position.
    /// </summary>
    [SerializeField] private float startScreenWindowAnimationYPositionDelta = -14.11f;
    [SerializeField] private float startScreenWindowAnimationDuration = 1;

    [Header("Texts")]
    [SerializeField, NotNull] private GameObject subscribeTextNormalGO;
    [SerializeField, NotNull] private GameObject subscribeTextSubbedGO;
    [SerializeField, NotNull] private GameObject pitchTextTestA;
    [SerializeField, NotNull] private GameObject pitchTextTestB;
    [SerializeField, NotNull] private GameObject statePitch;
    [SerializeField, NotNull] private GameObject stateSubscribeButtons;
    [SerializeField, NotNull] private GameObject stateContactingServer;
    
    [Header("Sounds")]
    [SerializeField, NotNull] private SoundInfo keyMove;
    [SerializeField, NotNull] private SoundInfo rollDown;
    [SerializeField, NotNull] private SoundInfo rollUp;

    [Header("Accelerometer controls")]
    [SerializeField] private float keyMovementTimeScaleMultiplier = 2f;
    /// <summary>
    /// Degrees the key must move in one frame before keyMove plays.
    /// </summary>
    [SerializeField] private float keyAngleMoveThresholdForSound = 5;
    /// <summary>
    /// minRotationAngle and maxRotationAngle clamp the tilt angle before smoothing.
    /// </summary>
    [SerializeField] private float minRotationAngle = -60;
    [SerializeField] private float maxRotationAngle = 10;

    [SerializeField, NotNull] private SubscriptionWindowSubscribeButton subscribeButton;

    public partial class Init {
      private readonly SubscriptionBinding backing;

      /// <summary>
      /// The scene's own button. subButton2 and subButton3 are clones of it.
      /// </summary>
      public SubscriptionWindowSubscribeButton subButton1 => backing.subscribeButton;
      public readonly SubscriptionWindowSubscribeButton subButton2;
      public readonly SubscriptionWindowSubscribeButton subButton3;
      private readonly IRxRef<DisplayState> displayState;
      public readonly IRxRef<bool> isActive;
      public readonly IDisposableTracker tracker;
      /// <summary>
      /// Pushed both by the authorize button and by handleBack, and exposed read-only through
      /// authorizeClicked.
      /// </summary>
      private readonly Subject<Unit> _authorizeClicked = new Subject<Unit>();
      public IObservable<Unit> authorizeClicked => _authorizeClicked;
      public IObservable<Unit> alreadySubscribedClicked => backing.alreadySubscribedButton.onClick;
      private readonly IRxVal<bool> subscriptionActive;
      private readonly IRxRef<bool> expanded;
      private readonly IRxRef<bool> timerPassed;
      private readonly IRxRef<bool> parentalGatePassed;
      private readonly IRxRef<bool> isSubscribeStep;
      /// <summary>
      /// True from the start of an expand or collapse sequence until its final callback.
      /// </summary>
      private bool isAnimating;

      private SubscriptionWindowSubscribeButton newSubButton() {
        var orig = backing.subscribeButton;
        // Parenting the clone under the original's parent places it alongside the original button.
        return orig.clone(parent: orig.transform.parent);
      }

      const int timerTick = 1;

      /// <summary>
      /// One cached WaitForSeconds is reused for every tick instead of allocating per second.
      /// </summary>
      readonly WaitForSeconds wait = new WaitForSeconds(timerTick);
      /// <summary>
      /// Returns a new tween on each call that scales the sub button parent from zero up to one.
      /// </summary>
      private Tweener subButtonTween() =>
        backing.subButtonParent.transform
          .DOScale(Vector3.one, backing.subButtonAnimationDuration)
          .SetEase(backing.subButtonEase)
          .ChangeStartValue(Vector3.zero);

      /// <summary>
      /// Shows the ceiling of the remaining seconds and then waits one tick. For example, 3.5s
      /// shows 4, 3, 2, 1 and calls onTimerEnded after four waits. A zero or negative duration
      /// calls it at once without touching the text.
      /// </summary>
      private IEnumerator countdownCoroutine(Duration timerDuration, Action onTimerEnded) {
        float secondsLeft = timerDuration.seconds;

        while (secondsLeft > 0f) {
          backing.timerText.text = Mathf.CeilToInt(secondsLeft).ToString();
          secondsLeft -= timerTick;
          yield return wait;
        }
        onTimerEnded();
      }

      private float targetYPos(DisplayState state) {
        switch (state) {
          case DisplayState.Closed: return backing.closedYPos;
          case DisplayState.Minimal: return backing.minimalYPos;
          case DisplayState.TopBarVisible: return backing.topVisibleYPos;
          default: throw new ArgumentOutOfRangeException(nameof(state), state, null);
        }
      }

      public void setDisplayState(DisplayState state) => displayState.value = state;

      /// <summary>
      /// Returns whether the back press was consumed. It is not consumed while the window is
      /// inactive or collapsed.
      /// </summary>
      public bool handleBack() {
        if (
          !backing.gameObject.activeSelf || // subscription window is not visible 
          !expanded.value // expanding phase is not visible
          ) return false;
        // Before the timer, the gate or a subscription allows closing, back acts like the
        // authorize button and opens the subscribe step popup instead of closing.
        if (timerPassed.value == false && parentalGatePassed.value == false && subscriptionActive.value == false) {
          _authorizeClicked.push(F.unit);
          return true;
        }

        expanded.value = false;
        // Returns isAnimating as read right after the collapse was requested.
        return isAnimating;        
      }

      /// <summary>
      /// Passing the gate allows closing and swaps the authorize button for the open-subscriptions
      /// button.
      /// </summary>
      public void authorize() => parentalGatePassed.value = true;

      private void toggleIcons(bool active) {
        foreach (var icon in backing.icons) {
          icon.gameObject.SetActive(active);
        }
      }

      /// <summary>
      /// None while Closed; otherwise carries whether the window is expanded.
      /// </summary>
      public Option<bool> isVisibleAndExpanded => 
        (displayState.value != DisplayState.Closed).opt(expanded.value);
    }
  }
}
