/*
 * Binds the subscription window's reactive state to its scene objects, all inside the Init
 * constructor. Reactive refs for expansion, display state, parental gate, countdown and subscribe
 * step drive DOTween sequences, button and text visibility, sounds and analytics reports. Every
 * subscription is added to the shared tracker so they can be disposed together. The expanded flag
 * is the hub: opening starts the one-time countdown, the roll-down sequence, the key animation and
 * the icon fly-in. Closing is only honoured once the timer has run out, the parental gate has
 * passed or a subscription is active. Display state changes move the banner only while it is
 * collapsed.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Assets.Code.Configuration;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Net;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Tween.fun_tween;
using Ease = com.beltelor.LORVARELLib.Tween.fun_tween.Ease;
using Tweener = DG.Tweening.Tweener;
using FunTweener = com.beltelor.LORVARELLib.Tween.fun_tween.Tweener;

namespace Assets.Code.UI {
  public partial class SubscriptionBinding {
    public partial class Init {
      public Init(
        SubscriptionBinding backing, Subscribers subscribers, SubscriptionData data, 
        Subscriptions config,
        LORVARELAnalytics analytics
      ) {
        // The tracker is created first because every subscription below registers itself in it.
        tracker = new DisposableTracker();
        displayState = RxRef.a(DisplayState.Closed);
        isActive = RxRef.a(false);
        // isActive directly drives the window's GameObject active flag.
        isActive.subscribe(tracker, backing.gameObject.SetActive);
        this.backing = backing;
        var subscription = subscribers.subscription;
        subscriptionActive = subscription.isSubscribed;
        
        parentalGatePassed = RxRef.a(false);
        isSubscribeStep = RxRef.a(false);
        expanded = RxRef.a(false);
        // Reports only on transitions to expanded. The kind is chosen by the current flags:
        // subscribed gives the InApp kind, otherwise a passed gate gives the Logo kind, otherwise
        // the ParentalGate kind.
        expanded.changed.subscribe(exp => {
          if (exp) {
            analytics.report(new AE_Generic(
              subscriptionActive.value 
                ? AE_Generic.Kind.HomePageUnsubbedInAppSubscriptionTapped
                : parentalGatePassed.value 
                  ? AE_Generic.Kind.HomePageUnsubbedLogoTapped
                  : AE_Generic.Kind.HomePageUnsubbedParentalGateTapped
            ));
          }
        }).track(tracker);

        timerPassed = RxRef.a(false);
        // Close clicks are ignored until the countdown has finished, the parental gate has passed
        // or a subscription is active, so an unsubscribed user cannot dismiss the window early.
        void close() {
          if (timerPassed.value || parentalGatePassed.value || subscriptionActive.value)
            expanded.value = false;
        }
        backing.closeClick.onClick.subscribe(_ => close()).track(tracker);

        backing.subscribeTextNormalGO.SetActive(true);
        backing.subscribeTextSubbedGO.SetActive(false);
        // Keeps exactly one of the two subscribe texts visible, the subbed one while subscribed.
        subscriptionActive.connect(subscribed => {
          backing.subscribeTextNormalGO.SetActive(!subscribed);
          backing.subscribeTextSubbedGO.SetActive(subscribed);
        }).track(tracker);
        backing.subscribeOpenButton.onClick
          .subscribe(_ => expanded.value = true)
          .track(tracker);
        // Routing the click through the subject lets both the handler below and outside observers
        // of authorizeClicked receive it.
        backing.authorizeButton.onClick.subscribe(_ => _authorizeClicked.push(F.unit)).track(tracker);
        backing.openSubscriptionsButton.onClick.subscribe(_ => isSubscribeStep.value = true).track(tracker);

        // Two clones of the scene button under the same parent make three buttons together with
        // subButton1.
        subButton2 = newSubButton();
        subButton3 = newSubButton();
        
        var contactingServer = subscription.contactingServer;
        // Any emission from contactingServer leaves the subscribe step, whatever the emitted
        // value.
        contactingServer.subscribe(contacting => {
          isSubscribeStep.value = false;
        }).track(tracker);

        _authorizeClicked.subscribe(_ => {
          isSubscribeStep.value = true;
          analytics.report(new AE_Generic(AE_Generic.Kind.HomePageUnsubbedResumePayPopupViewed));
        }).track(tracker);

        // The pulsing scale is off by default and turned on below only while not subscribed.
        backing.subscribeButtonScaleAnimation.enabled = false;

        // Captured once before any tween moves the button. Expanding pushes it up by 1000, and
        // collapsing returns it to this value.
        var startingButtonYPos = backing.subscribeOpenButton.transform.localPosition.y;

        subscriptionActive.connect(subscribed => {
          backing.subscribeButtonScaleAnimation.enabled = subscribed == false;
        }).track(tracker);

        backing.clickBlocker.gameObject.SetActive(false);
        backing.stateSubscribeButtons.SetActive(false);
        // Captured by the lambda so the countdown starts at most once per Init: the first time the
        // window is expanded while unsubscribed. Reopening later does not restart it.
        var countdownStarted = false;
        expanded
          .zip(subscriptionActive)
          .subscribe(_ => {
            if (expanded.value && !subscriptionActive.value && !countdownStarted) {
              countdownStarted = true;
              ASync.StartCoroutine(countdownCoroutine(data.countdownTime, () => timerPassed.value = true));
            }
          }).track(tracker);

        var subButtons = ImmutableArray.Create(subButton1, subButton2, subButton3);

        var subActive = subscribers.subscription.isSubscribed;
        // A subscribed user never sees TopBarVisible. For example, (TopBarVisible, true) becomes
        // Minimal, (TopBarVisible, false) stays TopBarVisible, and other states pass through
        // unchanged.
        var displayStateFiltered = displayState.zip(
          subActive,
          (original, active) => original == DisplayState.TopBarVisible && active ? DisplayState.Minimal : original
        );

        var iconsSequence = DOTween.Sequence();
        // Each icon gets a paused tween that slides it in from 1000 units to the left over 0.3s.
        // SetAutoKill(false) keeps the tweens alive so the sequence can be rewound and played
        // backwards on every expand and collapse.
        var animationSequenceChilds = backing.icons.Select(icon => {
            var iconTransform = icon.transform;
            var originalPos = iconTransform.localPosition;
            var outsidePos = originalPos.addX(-1000);
            var tween = iconTransform
              .DOLocalMove(originalPos, 0.3f)
              .ChangeStartValue(outsidePos)
              .SetAutoKill(false)
              .Pause();
            return F.t(icon, tween);
          })
          .ToArray();

        for (var index = 0; index < animationSequenceChilds.Length; index++) {
          var (_, tween) = animationSequenceChilds[index];
          // All icon tweens are inserted at time 0, so the icons slide in together.
          iconsSequence.Insert(0, tween);
        }

        // Endless yoyo pulses to 1.1x scale, each with a random 1–2s duration and a random start
        // offset so the icons do not pulse in sync.
        TweenManager[] iconScaleTweens = backing.icons.Select(icon => {
          return FunTweener.tweenScaleMultiply(
              icon.transform, 
              1.1f, Eases.sineIn, UnityEngine.Random.Range(1f, 2f)
            ).managed(TweenManager.Loop.foreverYoYo)
            .play(UnityEngine.Random.value * 1);
        }).ToArray();
        
        // Holds the looping idle bob of the banner, which only exists while in the Minimal state.
        var runningStartScreenWindowAnimationTween =
          RxRef.a(Option<TweenManager>.None);

        // The pulses are halted right away and resumed only when the display state leaves Closed.
        foreach (var iconScaleTween in iconScaleTweens) iconScaleTween.stop();

        runningStartScreenWindowAnimationTween
          .zip(expanded, subscriptionActive, (tweenOpt, currentlyExpanded, active) =>
            F.t(tweenOpt, currentlyExpanded || active)
          )
          .subscribe(t => {
            // Pauses the idle bob while the window is expanded or a subscription is active, and
            // resumes it otherwise.
            var (tweenOpt, stop) = t;
            foreach (var tween in tweenOpt) {
              if (stop) tween.stop();
              else tween.resume();
            }
          }).track(tracker);

        var enabledForAnimations = RxRef.a(false);
        var runningTransitionToNewStateTween = Option<Tweener>.None;

        // Builds a new endless tween that moves the banner by
        // startScreenWindowAnimationYPositionDelta relative to its current anchored position,
        // shaped by subscriptionWindowAnimCurve.
        TweenManager startScreenWindowAnimation() =>
          FunTweener.tweenAnchoredPositionRelative(
            backing.expandableBanner,
            new Vector2(0, backing.startScreenWindowAnimationYPositionDelta),
            new Ease(backing.subscriptionWindowAnimCurve.Evaluate),
            backing.startScreenWindowAnimationDuration
          ).managed(TweenManager.Loop.forever(TweenManager.Loop.Mode.Normal)).play();

        var blockerColor = backing.clickBlocker.color;
        var current = Option<Sequence>.None;
        expanded.changed.subscribe(expanding => {
          isAnimating = true;
          (expanding ? backing.rollDown : backing.rollUp).playIfSet();
          // Kills the previous expand or collapse sequence so quick toggles do not leave two
          // sequences fighting over the same objects.
          foreach (var sequence in current) sequence.Kill();

          if (expanding) backing.clickBlocker.gameObject.SetActive(true);
          // When expanding, the blocker is activated, starts transparent and fades to its original
          // colour. When collapsing, it fades from the original colour to transparent and is
          // deactivated in the final callback.
          backing.clickBlocker.color = expanding ? blockerColor.withAlpha(0) : blockerColor;
          if (!expanding) backing.subButtonParent.gameObject.SetActive(false);

          var expandSequence = DOTween.Sequence();
          // The collapse target depends on the current filtered display state, so the banner
          // returns to the Closed, Minimal or TopBarVisible position.
          var bannerTween = backing.expandableBanner.DOAnchorPosY(
            expanding ? backing.expandedYPos : targetYPos(displayStateFiltered.value),
            backing.animationTime
          ).Pause();
          expandSequence.Insert(0, bannerTween);
          expandSequence.Insert(0, backing.subscribeOpenButton.transform.DOLocalMoveY(
            expanding ? startingButtonYPos + 1000 : startingButtonYPos,
            backing.animationTime
          ));
          // Expand order: icons appear when the banner starts moving, and the sub button parent
          // appears after the banner and button moves. The icon fly-in starts at that point plus
          // iconsAnimationTimeOffset, and the sub button scale-in follows after
          // authorizeButtonDelay. Rewind first puts the icons back offscreen.
          if (expanding) {
            bannerTween.OnStart(() => toggleIcons(true));
            expandSequence.AppendCallback(() => backing.subButtonParent.gameObject.SetActive(true));
            expandSequence.InsertCallback(
              expandSequence.Duration() + backing.iconsAnimationTimeOffset,
              () => iconsSequence.PlayForward()
            );
            expandSequence.AppendInterval(backing.authorizeButtonDelay).Append(subButtonTween());
            iconsSequence.Rewind();
          }
          else {
            // On collapse the icons are hidden only after the banner finishes, while their
            // slide-in plays in reverse.
            bannerTween.OnComplete(() => toggleIcons(false));
            iconsSequence.PlayBackwards();
          }
          expandSequence.Insert(0, backing.clickBlocker.DOColor(
            expanding ? blockerColor : blockerColor.withAlpha(0),
            backing.animationTime
          ));
          // isAnimating stays true until this final callback; handleBack returns it. Collapsing
          // also leaves the subscribe step here.
          expandSequence.AppendCallback(() => {
            if (!expanding) {
              backing.clickBlocker.gameObject.SetActive(false);
              isSubscribeStep.value = false;
            }
            isAnimating = false;
          });
          current = expandSequence.some();
        }).track(tracker);

        displayStateFiltered.subscribe(_ => {
            // Ignored while expanded, because the collapse sequence reads targetYPos of the latest
            // state when it runs.
            if (expanded.value) return;

            // Stops the previous transition and the idle bob before starting a new move, so at
            // most one of each runs.
            foreach (var tween in runningTransitionToNewStateTween) tween.Kill();
            runningTransitionToNewStateTween = Option<Tweener>.None;
            foreach (var tween in runningStartScreenWindowAnimationTween.value) tween.stop();
            runningStartScreenWindowAnimationTween.value = Option<TweenManager>.None;

            if (_ != DisplayState.Closed) {
              enabledForAnimations.value = true;
              foreach (var tween in iconScaleTweens) tween.resume();
            }

            // SetUpdate(true) makes the move ignore Time.timeScale.
            var transitionTween = backing.expandableBanner
              .DOLocalMoveY(targetYPos(_), backing.screenSwitchAnimationTime)
              .SetUpdate(true);

            switch (_) {
              // After reaching the closed position, the icon pulses are stopped and animations
              // marked disabled.
              case DisplayState.Closed:
                transitionTween.OnComplete(() => {
                  enabledForAnimations.value = false;
                  foreach (var tween in iconScaleTweens) tween.stop();
                });
                break;

              case DisplayState.Minimal:
                // The idle bob starts only after the banner has arrived at the minimal position.
                transitionTween.OnComplete(() => {
                  runningStartScreenWindowAnimationTween.value = startScreenWindowAnimation().some();
                });
                break;
            }
            
            runningTransitionToNewStateTween = transitionTween.some();
          }).track(tracker);

        // acceletomer
        bool rotateKey() {
          // The angle comes from the gravity direction. For example, acceleration (0, -1) gives
          // atan2 = -90°, so matAngle = 0. It is clamped to [minRotationAngle, maxRotationAngle]
          // and approached by LerpAngle with a deltaTime-scaled fraction.
          Vector2 acceleration = Input.acceleration.normalized;
          Vector3 keyEulerAngles = backing.keyImage.eulerAngles;
          Vector3 chainEulerAngles = backing.keyChainImage.eulerAngles;
          float matAngle = 90 + (Mathf.Atan2(acceleration.y, acceleration.x) * Mathf.Rad2Deg);
          var rotationTarget = Mathf.LerpAngle(
            keyEulerAngles.z,
            Mathf.Clamp(matAngle, backing.minRotationAngle, backing.maxRotationAngle),
            Time.deltaTime * backing.keyMovementTimeScaleMultiplier
          );
          // The sound plays only when this frame's step exceeds keyAngleMoveThresholdForSound
          // degrees.
          if (Mathf.Abs(rotationTarget - keyEulerAngles.z) > backing.keyAngleMoveThresholdForSound)
            backing.keyMove.play();
          keyEulerAngles.z = rotationTarget;
          // Key and chain always share the same z rotation.
          chainEulerAngles.z = rotationTarget;
          backing.keyImage.eulerAngles = keyEulerAngles;
          backing.keyChainImage.eulerAngles = chainEulerAngles;
          return true;
        }

        Action enableKey, disableKey;
        // With an accelerometer, enabling runs rotateKey every frame, and disabling disposes that
        // loop and resets both rotations. Without one, a DOTween sequence is played and rewound
        // instead.
        if (SystemInfo.supportsAccelerometer) {
          IDisposable keyAccelerometerCoroutine = null;
          enableKey = () => keyAccelerometerCoroutine = ASync.EveryFrame(backing, rotateKey);
          disableKey = () => {
            keyAccelerometerCoroutine.Dispose();
            backing.keyImage.localRotation = Quaternion.identity;
            backing.keyChainImage.localRotation = Quaternion.identity;
          };
        }
        else {
          var keySequence = DOTween.Sequence();
          enableKey = () => keySequence.Play();
          disableKey = () => keySequence.Rewind();
        }

        // The key only animates while the window is expanded.
        expanded.changed.subscribe(enableKeyAnimation => {
          if (enableKeyAnimation)
            enableKey();
          else
            disableKey();
        }).track(tracker);

        // Adfjust text position
        expanded.zip(displayState)
          .map((_expanded, _displayState) => _displayState == DisplayState.TopBarVisible && !_expanded ? backing.textPositionVisible : backing.textPositionHidden)
          .subscribe(newPos => {
            // Uses the unfiltered displayState: the text sits at textPositionVisible only for
            // TopBarVisible while collapsed.
            backing.moreGamesText.DOLocalMoveY(newPos, backing.screenSwitchAnimationTime);
          }).track(tracker);

        // xpromo logos
        subscribers.configs.xpromo.subscribe(xpromo => {
          var baseUrl = xpromo.shared.baseUrl;
          // Non-ad apps are paired in order with icons starting from the second one, so icons[0]
          // keeps its own image. Pairing stops at the shorter of the two lists.
          var appsWithIcons = xpromo.apps
            .Where(app => !app.gridButtonSettings.isAd)
            .zip(backing.icons.Skip(1));
          foreach (var tpl in appsWithIcons) {
            var url = baseUrl / tpl._1.gridButtonSettings.iconUrl;
            // Only a successful download replaces the sprite, at 100 pixels per unit, and resets
            // the tint to white. Failures leave the icon unchanged.
            ImageDownloader.instance.loadImage(url, false).future.onComplete(either => {
              foreach (var texture in either.rightValue) {
                var image = tpl._2.image;
                image.sprite = texture.value.toSprite(100f);
                image.color = Color.white;
              }
            });
          }
        }).track(tracker);

        expanded.zip(isSubscribeStep).subscribe(t => {
          // Replays the sub button scale-in from zero whenever either value changes while in the
          // subscribe step.
          if (t._2) subButtonTween().Play();
        }).track(tracker);

        // message box state
        isSubscribeStep
          .zip(contactingServer)
          .connect(_ => {
            // Shows the pitch when idle, the contacting view while contacting the server, and the
            // buttons only in the subscribe step while not contacting.
            backing.statePitch.SetActive(_._1 == false && _._2 == false);
            backing.stateContactingServer.SetActive(_._2);
            var subStep = _._1 && !_._2;
            backing.stateSubscribeButtons.SetActive(subStep);
            if (subStep) {
              int index = 0;
              foreach (var subButton in subButtons)
              {
                subButton.transform.localScale = Vector3.zero;
                // Each button bounces in from zero scale, staggered by 0.2s per index: 0s, 0.2s
                // and 0.4s.
                FunTweener.tweenScaleRelative(subButton.transform, Vector3.one, Eases.bounceOut, 0.5f)
                  .managed(TweenTime.OnUpdate, index * 0.2f).play();
                index++;
              }
            }
          }).track(tracker);

        subscriptionActive.zip(parentalGatePassed, timerPassed).subscribe(t => {
          // The timer shows only while none of the three flags holds. This matches the rule in
          // close(), so the close image appears exactly when closing becomes possible.
          var showTimer = !t._3 && !t._1 && !t._2;
          backing.openSubscriptionsButton.gameObject.SetActive(!t._1 && t._2);
          backing.authorizeButton.gameObject.SetActive(!t._1 && !t._2);
          backing.timerText.gameObject.SetActive(showTimer);
          backing.closeImage.gameObject.SetActive(!showTimer);
        }).track(tracker);
      }
    }
  }
}
