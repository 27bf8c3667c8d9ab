/*
 * Drives a button that can be pressed only after a cooldown, showing a countdown and swapping
 * between active and inactive visuals. Init wires a placed button: it keeps the cooldown end time
 * in a player pref, and on each OnEnable starts a once-per-second callback that refreshes the
 * countdown text and visual state. Clicks are forwarded only after the cooldown has finished, and
 * resetCooldownTimer starts a new one. A looping shake sequence is built paused and is started or
 * rewound through changeShakeState.
 */
using System;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Assets.Code.Screens.LevelFinish {
  public class WatchIncentivizedAdButton : MonoBehaviour, IMB_OnEnable {
    [SerializeField] [NotNull] private GameObject active;
    [SerializeField] [NotNull] private GameObject inactive;

    [SerializeField] [NotNull] private Text countDown;

    /// <summary>
    /// Raised from OnEnable; Init subscribes to it, so each enable starts another refresh loop.
    /// </summary>
    private event Action onEnable;

    public void OnEnable() {
      onEnable?.Invoke();
    }

    private void setButtonActivated(bool isActivated) {
      active.SetActive(isActivated);
      inactive.SetActive(!isActivated);
    }

    public class CooldownPref {
      private readonly PrefVal<DateTime> cooldownFinishedAt;
      private readonly Duration cooldown;

      public CooldownPref(string prefName, Duration cooldown) {
        this.cooldown = cooldown;
        // A missing pref yields DateTime.MinValue, which is always at or before now, so the
        // cooldown starts out finished.
        cooldownFinishedAt = PrefVal.player.dateTime(prefName, DateTime.MinValue, true);
      }

      public bool cooldownFinished => cooldownFinishedAt.value <= DateTime.Now;

      /// <summary>
      /// Goes negative once the end time has passed.
      /// </summary>
      public TimeSpan timeToCooldownFinished => cooldownFinishedAt.value - DateTime.Now;

      /// <summary>
      /// Sets the end time from the current moment; with a five-minute cooldown reset at 12:00:00
      /// the button reopens at 12:05:00.
      /// </summary>
      public void resetCooldownTimer() => cooldownFinishedAt.value = DateTime.Now + cooldown;
    }

    public class Init {
      readonly WatchIncentivizedAdButton backing;
      readonly Sequence shakeAnimation;
      readonly CooldownPref cooldown;

      public readonly IObservable<Unit> uiClick;
      public bool adCooldownFinished => cooldown.cooldownFinished;
      public void resetCooldownTimer() => cooldown.resetCooldownTimer();

      public Init(
        WatchIncentivizedAdButton backing,
        string prefKey, Duration cooldownDuration
      ) {
        this.backing = backing;
        cooldown = new CooldownPref(prefKey, cooldownDuration);

        backing.onEnable += () => {
          ASync.EveryXSeconds(1f, backing, () => {
            TimeSpan remainingTime = cooldown.timeToCooldownFinished;
            // Uses the Minutes and Seconds components padded to two digits, so 4 minutes 7 seconds
            // shows "04:07".
            backing.countDown.text = $"{remainingTime.Minutes:00}:{remainingTime.Seconds:00}";
            backing.setButtonActivated(cooldown.cooldownFinished);
            // The callback returns the component's enabled flag.
            return backing.enabled;
          });
        };

        // Clicks made while the cooldown is still running are dropped here, so subscribers never
        // see them.
        uiClick =
          backing.gameObject.uiClick()
          .filter(_ => adCooldownFinished);

        // Zero delay, loops of -1 (endless in DOTween) and a 5 degree tilt.
        shakeAnimation = createShakeAnimation(0f, -1, 5);
      }

      Sequence createShakeAnimation(float delay, int loops, int amplitude) {
        Transform t1 = backing.transform;
        // Rotates about z: tilt to -5 in 0.15s, swing to +5 four times as a 0.05s yoyo, settle at
        // zero in 0.05s, then rest 1s, so one loop lasts 1.4s.
        Tweener t = t1.DORotate(Vector3.forward * -amplitude, 0.15f).SetEase(Ease.InQuad);
        Tweener s = t1.DORotate(Vector3.forward * amplitude, 0.05f).SetLoops(4, LoopType.Yoyo).SetEase(Ease.InOutQuad);
        Tweener n = t1.DORotate(Vector3.zero, 0.05f).SetEase(Ease.OutQuad);
        // Paused so the shake waits for changeShakeState instead of autoplaying.
        return DOTween.Sequence().Append(t).Append(s).Append(n).AppendInterval(1).SetLoops(loops).SetDelay(delay).Pause();
      }

      public void setActive(bool active) => backing.gameObject.SetActive(active);

      public void animateIn() {
        // Scale is forced to zero first so the bounce always starts from nothing, even if a
        // previous tween was interrupted.
        backing.transform.localScale = Vector3.zero;
        backing.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutBounce).Play();
      }

      public void animateOut() {
        backing.transform.localScale = Vector3.one;
        backing.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InOutQuad).Play();
      }

      public void changeShakeState(bool enabled) {
        if (enabled) shakeAnimation.Play<Sequence>();
        else shakeAnimation.Rewind();
      }
    }
  }
}
