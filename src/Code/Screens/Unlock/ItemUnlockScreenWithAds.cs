/*
 * Adds a watch-ad button to an item-unlock screen. The nested Init turns the ads future into a
 * reactive value and wires the button's click to show a rewarded ad. It pushes to
 * watchedIncentivized only when the video reports it was watched, or straight away when test
 * shortcuts are on and no ad could be shown. onEnter starts a subscription that reports each
 * button render to analytics and shows or hides the button, and disable ends it.
 */
using System;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.Screens.Unlock {
  ///<summary>A screen which can unlock the item by watching a rewarded ad.</summary>
  public abstract class ItemUnlockScreenWithAds : ItemUnlockScreen {
    [SerializeField, FormerlySerializedAs("watchAds")]
    UIClickForwarder _watchAd;
    
    public abstract class Init : ItemUnlockScreen.Init {
      readonly ItemUnlockScreenWithAds backing;
      public UIClickForwarder watchAd { get { return backing._watchAd; } }
      public IObservable<Unit> watchedIncentivized { get { return _watchedIncentivized; } }
      readonly LORVARELAnalytics analytics;

      readonly Subject<Unit> _watchedIncentivized = new Subject<Unit>();
      ISubscription incentivizedAdSubscription = Subscription.empty;
      readonly IRxVal<Option<LORVARELAds>> adsRx;

      protected Init(
        ItemUnlockScreenWithAds backing, 
        Future<LORVARELAds> adsF, LORVARELAnalytics analytics, ScreensEnum screenType, 
        string nameSuffix = null
      ) : base(backing, screenType, nameSuffix) {
        this.backing = backing;
        this.analytics = analytics;
        adsRx = adsF.toRxVal();
        
        // The button starts hidden unless test shortcuts are on, and onEnter corrects it once ad
        // availability is known.
        backing._watchAd.gameObject.SetActive(allowFakeWatchingAds);
        
        // The fold gives true only when ads have loaded and showRewarded returned a result, so the
        // fake unlock runs only when no ad was shown and test shortcuts are on.
        backing._watchAd.onClick.subscribe(backing.gameObject, _ => {
          if (!adsRx.value.fold(false, ads => 
            ads.showRewarded(this.analyticsScreenName()).fold(false, result => {
              result.videoWatched.onComplete(watched => {
                // A video closed before the end completes with false and unlocks nothing.
                if (watched) _watchedIncentivized.push(Unit.instance);
              });
              return true;
            })
          ) && allowFakeWatchingAds) {
            _watchedIncentivized.push(Unit.instance);
          }
        });
      }

      public override void onEnter() {
        base.onEnter();
        incentivizedAdSubscription = 
          IncentivizedScreenHelper.hasIncentivized(adsRx)
          .subscribe(NoOpDisposableTracker.instance, hasInc => {
            // Each availability value is reported, so every change of ad availability while the
            // screen is entered sends one render event.
            analytics.report(new AE_LORVARELAds_IncentivizedButtonRender(
              hasInc, this.analyticsScreenName()
            ));
            backing._watchAd.gameObject.SetActive(hasInc || allowFakeWatchingAds);
          });
      }

      public override void disable() {
        base.disable();
        // Stops render reports and button toggling while the screen is disabled.
        incentivizedAdSubscription.unsubscribe();
      }

      static bool allowFakeWatchingAds { get { return Code.Utils.TestingShortcuts.enabled; } }

      public override bool hasActiveButtons { get {
        // Uses the button's own activeSelf, so the shown watch-ad button alone makes the screen
        // count as having active buttons.
        return base.hasActiveButtons || backing._watchAd.gameObject.activeSelf;
      } }
    }
  }
}
