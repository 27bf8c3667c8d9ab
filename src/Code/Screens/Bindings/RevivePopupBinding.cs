/*
 * Runs the revive popup. Init builds one tween that grows the popup from zero scale and fades the
 * tint in from clear. showPopup returns a value only when the ads future has completed and a
 * rewarded ad is available; otherwise it returns none. When it does, it plays the tween and yields
 * a future bool. Watch-ad, decline, close or back completes that future, after which the animation
 * reverses and the subscriptions are disposed. handleBack routes back presses into this flow only
 * while a popup is open.
 */
using System;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Tween.fun_tween;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Bindings {
  public class RevivePopupBinding : MonoBehaviour {
    [SerializeField, NotNull] UIClickForwarder watchAdButton;
    [SerializeField, NotNull] UIClickForwarder declineButton;
    [SerializeField, NotNull] UIClickForwarder closeButton;

    [SerializeField, NotNull] Transform popupTransform;
    [SerializeField, NotNull] Image tint;
    [SerializeField] Duration popupAnimDuration = 1.second();

    public class Init {
      const string ANALYTICS_NAME = "revive-popup";

      readonly Future<LORVARELAds> adsF;
      readonly RevivePopupBinding backing;
      readonly Subject<Unit> handleBackSub = new Subject<Unit>();
      readonly TweenManager popupAnimation;
      bool isActive;

      public Init(RevivePopupBinding backing, Future<LORVARELAds> adsF) {
        this.backing = backing;
        this.adsF = adsF;
        var durS = backing.popupAnimDuration.seconds;
        // The callback tween activates the object when playing forwards and deactivates it when
        // playing backwards, so reversing the animation hides the popup. The end values are the
        // popup's scale and the tint's color as set in the scene.
        popupAnimation = TweenSequence.parallel(
          Tween.callback(evt => setActive(evt.playingForwards)),
          Tweener.tweenScale(backing.popupTransform, Vector3.zero, backing.popupTransform.localScale, Eases.quadInOut, durS),
          Tweener.tweenColor(backing.tint, Color.clear, backing.tint.color, Eases.quadInOut, durS)
        ).build().managed(TweenTime.OnUpdateUnscaled);
      }

      public Option<Future<bool>> showPopup() =>
        adsF.value
        .filter(ads => ads.rewardedAdAvailable.value)
        .map(ads => Future<bool>.async((p, f) => {
          // Only the first outcome completes the promise. Later attempts are ignored, with a
          // warning logged when warn logging is on.
          Act<bool> tryCompleteP = completed => {
            if (!p.tryComplete(completed) && Log.d.isWarn())
              Log.d.warn("showPopup tried to complete twice!");
          };
          // If no rewarded ad could be shown, the result is true. If one was shown, the result is
          // whatever its videoWatched future completes with.
          Action onNoAdShown = () => tryCompleteP(true);
          Act<RewardedAdResult> onAdShown = result => result.videoWatched.onComplete(tryCompleteP);
          isActive = true;
          popupAnimation.play(true);
          // Each button subscription handles a single event, so a second tap on watch-ad does not
          // request another ad.
          var watchAdSub = backing.watchAdButton.onClick
            .subscribeForOneEvent(
              NoOpDisposableTracker.instance,
              _ => ads.showRewarded(ANALYTICS_NAME).voidFold(onNoAdShown, onAdShown)
            );
          // Decline, close and back are merged, so whichever comes first completes the result with
          // false.
          var closeSub = backing.declineButton.onClick
            .join(backing.closeButton.onClick)
            .join(handleBackSub)
            .subscribeForOneEvent(NoOpDisposableTracker.instance, _ => tryCompleteP(false));
          // However the future completes, the popup animation reverses, both subscriptions are
          // released and isActive is cleared, so handleBack stops consuming back presses.
          f.onComplete(_ => {
            popupAnimation.play(false);
            watchAdSub.Dispose(); closeSub.Dispose();
            isActive = false;
          });
        }));

      public void setActive(bool active) => backing.gameObject.SetActive(active);

      /// <summary>
      /// Returns true when an open popup consumed the back press, and false so the caller can
      /// handle it some other way.
      /// </summary>
      public bool handleBack() {
        if (isActive) {
          handleBackSub.push(F.unit);
          return true;
        }
        return false;
      }
    }
  }
}
