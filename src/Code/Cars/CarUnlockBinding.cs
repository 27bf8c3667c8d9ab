/*
 * Drives the car-unlock panel: the MonoBehaviour holds the serialized UI references and builds the
 * unlock and appear/disappear tweens, while the nested Init wires reactive inputs into that UI. An
 * unlock date is turned into a remaining-time ref, which a one-second timer keeps counting down
 * after each enable. That remaining time is zipped with ad availability to toggle the tap, coin
 * and video buttons and to set the texts. An optional promo button opens a promo screen and then
 * pushes the same unlock-click signal as the tap button. Subscriptions are registered on the
 * backing game object's disposable tracker, which Dispose disposes.
 */
using System;
using System.Linq;
using Assets.Code.Ads;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Models;
using Assets.Code.Screens.Forwarded;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.dispose;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Data.typeclasses;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using unity_setting_handles;
using UnityEngine.UI;
using static System.Linq.Enumerable;
using static com.beltelor.LORVARELLib.Concurrent.TimeContext;
using static com.beltelor.LORVARELLib.Data.DurationExts;
using static com.beltelor.LORVARELLib.Data.typeclasses.Str;

namespace Assets.Code.Cars {
  public class CarUnlockBinding : MonoBehaviour, IMB_OnEnable {
    [SerializeField] Color newCarInTextColor;
    [SerializeField] Color carReadyTextColor;
    [SerializeField] [NotNull] Text carCooldownText;
    [SerializeField] [NotNull] Text coinUnlockText;
    [SerializeField] [NotNull] Text newCarInTextField;
    [SerializeField] [NotNull] UIClickForwarder _watchVideo;
    [SerializeField] [NotNull] UIClickForwarder _buyWithCoins;
    [SerializeField] [NotNull] UIClickForwarder _tapToUnlock;
    [SerializeField] [NotNull] UIClickForwarder _unlockAll;
    [SerializeField] [NotNull] CarSpritesDisplay _nextUnlockableCar;
    [SerializeField] [NotNull] ParticleSystem onUnlockParticles;
    [SerializeField] [NotNull] Sprite unlockBackground;
    [SerializeField] [NotNull] Sprite normalBackground;
    [SerializeField][NotNull] Image background;
    [SerializeField][NotNull] Transform fingerPointer;
    [SerializeField] [NotNull] SoundInfo onCarUnlock;

    /// <summary>
    /// Plays the unlock sound when the sequence starts, swaps in the unlock background and fires
    /// the particles, shakes for 2 seconds, restores the normal sprite, then scales the background
    /// to zero over 0.25 seconds; the caller owns playing the returned sequence.
    /// </summary>
    public Sequence playUnlockAnimation() => DOTween.Sequence()
        .OnStart(() => onCarUnlock.play())
        .AppendCallback(() => { background.sprite = unlockBackground; })
        .AppendCallback(() => onUnlockParticles.Play())
        .Append(background.transform.DOShakeRotation(2f, 90, 10, 90f, true))
        .AppendCallback(() => { background.sprite = normalBackground; })
        .Append(playDisappear());
    
    Tween playDisappear() => background.transform.DOScale(Vector3.zero, 0.25f);
    /// <summary>
    /// Reverses playDisappear by scaling back to full size over one second.
    /// </summary>
    public Tween playAppear() => background.transform.DOScale(Vector3.one, 1f);

    /// <summary>
    /// Lets Init hook enabling without being a MonoBehaviour itself; the handler added in the
    /// constructor runs on every OnEnable.
    /// </summary>
    event Action onEnable;
    public void OnEnable() => onEnable?.Invoke();
    
    public class Init : IDisposable {
      public readonly CarUnlockBinding backing;
      readonly Subject<Unit> _unlockClicked = new Subject<Unit>();
      readonly Tween fingerMovement;
      UIClickForwarder tapToUnlock => backing._tapToUnlock;
      public UIClickForwarder watchVideo => backing._watchVideo;
      public UIClickForwarder buyWithCoins => backing._buyWithCoins;
      public UIClickForwarder unlockAll => backing._unlockAll;
      public CarSpritesDisplay nextUnlockableCar => backing._nextUnlockableCar;
      IDisposableTracker dt => backing.gameObject.asDisposableTracker();
      public com.beltelor.LORVARELLib.Reactive.IObservable<Unit> unlockClicked => _unlockClicked;
      
      public Init(
        CarUnlockBinding backing, IRxVal<Option<CarsSkinModel>> carToUnlock, IRxVal<Option<DateTime>> carUnlockedOn,
        IRxVal<bool> adsAvailable,
        Func<Duration, int> calculateUnlockPrice,
        Option<CarSelectScreen.GreedyGameCarSelectData> ggPromotionData,
        Customizable.CarMaterialFactory carMaterialFactory
      ) {
        this.backing = backing;
        // Shared between the carUnlockedOn subscription and the per-second timer, so the timer
        // always counts toward the latest unlock date.
        var unlockedOnDateOpt = Option<DateTime>.None;
        var remainingUnlockTime = RxRef.a(Option<TimeSpan>.None);
        
        // Moves the pointer by (-20, 20) relative to its start over one second and yoyos forever;
        // the constructor then pauses and hides it until setActiveFingerAnimations(true).
        fingerMovement = backing.fingerPointer
          .DOLocalMove(new Vector3(-20, 20), 1, false)
          .SetRelative(true)
          .SetLoops(-1, LoopType.Yoyo);
        setActiveFingerAnimations(false);
        nextUnlockableCar.showCarSprite.value = true;
        nextUnlockableCar.layerOffsetRef.value = new CarSpritesDisplay.LayerOffset(SortingLayers.Foreground, 100);
        
        carUnlockedOn
          .subscribe(dt, unlockedOnOpt => {
            unlockedOnDateOpt = unlockedOnOpt;
            
            // Past dates give zero; otherwise the difference, e.g. unlock at 12:00:30 with now
            // 12:00:00 gives 30 seconds.
            foreach (var unlockDateTime in unlockedOnDateOpt) {
              var available = unlockDateTime < DateTime.Now;
              remainingUnlockTime.value = available
                ? 0.seconds().toTimeSpan.some()
                : (unlockDateTime - DateTime.Now).some();
            }
          });

        // Each enable starts a new one-second timer bound to backing.
        backing.onEnable += () => {
          // Check if we're in the past or the future every second.
          // Dates may have changed by unknown amount.
          ASync.EveryXSeconds(1, backing, () => {
            // Without an unlock date the remaining time is cleared, which turns off the READY
            // state and the texts' refresh.
            if (unlockedOnDateOpt.isNone) remainingUnlockTime.value = Option<TimeSpan>.None;
            
            foreach (var remainingUnlockTimeS in remainingUnlockTime.value) {
              // Only recomputes while time is positive; the difference is not clamped, so the last
              // tick can store a negative span, which still counts as unlocked below and then
              // stops changing.
              if (remainingUnlockTimeS.TotalSeconds > 0) {
                foreach (var unlockDateTime in unlockedOnDateOpt) {
                  remainingUnlockTime.value = 
                    (unlockDateTime - DateTime.Now).some();
                }
              }
            }

            return true;
          });
        };
        
        
        // Promo button
        var promoBtnOpt = 
          ggPromotionData.map(data => {
            var tapTfm = tapToUnlock.transform;

            // Places the promo button at the tap button's position under the same parent.
            var btn = data.promotion.carUnlockButtonPrefab.clone(
              tapTfm.position, null, tapTfm.parent, null, false
            );
            btn.onClick.subscribe(dt, _ => {
              var promoScreen = data.promotion.carUnlockPromoScreenPrefab.clone(
                parent: data.promoOverlayParent
              );
              promoScreen.gameObject.SetActive(true);

              // The promo screen closes on its click or after the promo timeout, and either way is
              // destroyed and counted as an unlock click.
              promoScreen
                  .onClick
                  .toFuture()
                  .timeout(GreedyGamePromotion.PROMO_SCREEN_TIMEOUT,
                           playMode.withBehaviour(promoScreen))
                  .onComplete(__ => {
                    Destroy(promoScreen.gameObject);
                    _unlockClicked.push(F.unit);
                  });
            });
            return F.t(btn, data);
          });
        
        tapToUnlock.onClick.subscribe(
          dt,
          _ => _unlockClicked.push(F.unit)
        );
        
        remainingUnlockTime
          .zip(adsAvailable, F.t)
          .subscribe(dt, tpl => {
            var (timeOpt, adAvailable) = tpl;
            // None counts as locked, so the tap button shows only once the remaining time reaches
            // zero or below.
            var unlockActive = timeOpt.fold(false, x => x.TotalSeconds <= 0);
            
            tapToUnlock.gameObject.SetActive(unlockActive);
            buyWithCoins.gameObject.SetActive(!unlockActive);
            watchVideo.gameObject.SetActive(adAvailable && !unlockActive);

            foreach (var time in timeOpt) {
              // Price is derived from the remaining time, so it is recomputed every tick.
              backing.coinUnlockText.text = 
                calculateUnlockPrice(time.toDuration()).s();

              // The current car is read rather than subscribed here, so texts update only when
              // time or ad availability change.
              foreach (var car in carToUnlock.value) {
                // A promo car is matched by unique identifier; the promo button is visible only
                // for it.
                var isPromoCar = promoBtnOpt.exists(_ => _._2.promotion.promoCar.uniqueIdentifier == car.binding.uniqueIdentifier);
                                        
                foreach (var tpl2 in promoBtnOpt)
                  tpl2._1.gameObject.SetActive(isPromoCar);

                // A promo car hides all three regular buttons and shows READY with its title even
                // while the cooldown is still running.
                if (isPromoCar || unlockActive) {
                  if (isPromoCar) {
                    watchVideo.gameObject.SetActive(false);
                    tapToUnlock.gameObject.SetActive(false);
                    buyWithCoins.gameObject.SetActive(false);
                  }
                  refreshCarInfo("READY!", backing.carReadyTextColor, car.binding.title); 
                }
                else {
                  refreshCarInfo("NEW VEHICLE IN:", backing.newCarInTextColor, formatTime(time));
                } 
              }
            }
            
          });
        
        // Select next unlockable car
        carToUnlock.subscribe(dt, carOpt => {
          foreach (var car in carOpt) {
            // Redraws the preview with the car's current parts whenever the next unlockable car
            // changes; None leaves the last preview.
            nextUnlockableCar.setCarWithCurrentParts(car, carMaterialFactory, 25);
          }
        });
        
      }

      public void setActiveFingerAnimations(bool setActive) {
        backing.fingerPointer.gameObject.SetActive(setActive);
        if(setActive)
          fingerMovement.Play();
        else
          fingerMovement.Pause();
      }

      void refreshCarInfo(
        [NotNull] string newCarText, Color newCarTextColor, [NotNull] string carCooldownText
      ) {
        backing.newCarInTextField.text = newCarText;
        backing.newCarInTextField.color = newCarTextColor;
        backing.carCooldownText.text = carCooldownText;
      }

      /// <summary>
      /// Days are folded into hours: 1 day 2 h 5 min gives "26 h 5 min"; under an hour, 5 min 3 s
      /// gives "5 min 3 s".
      /// </summary>
      static string formatTime(TimeSpan time) {
        var hours = time.Days * 24 + time.Hours;
        return (
          hours > 0
            ? $"{hours.s()} h {time.Minutes.s()} min"
            : $"{time.Minutes.s()} min {time.Seconds.s()} s"
        );
      }

      /// <summary>
      /// Disposes the tracker holding every subscription made in the constructor.
      /// </summary>
      public void Dispose() => dt.Dispose();
    }
  }
}
