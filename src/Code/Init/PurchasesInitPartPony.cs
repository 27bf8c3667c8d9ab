/*
 * Extends the shared purchase setup with game-specific wiring. After the base init, the
 * world-unlock screen is configured once it completes: a watched rewarded video reports analytics,
 * unlocks the selected world for a limited time and navigates back, and the coin-purchase button
 * is hidden. When billing is supported, the base handling runs first. Then the buy-all button and
 * locked-item clicks on ponyScreen both start the same buy-all purchase flow.
 */
using System.Collections.Immutable;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Unlock;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.dispose;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELGame.tlpiab.subscriptions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Init {
  public class PurchasesInitPartPony : PurchasesInitPart {
    private readonly ScreensInitPartPony screensInitPart;

    protected override IUsableScreen afterBuyingWorld {
      get { return screens.levelSelect.strict.value; }
    }

    public PurchasesInitPartPony(
      PurchasesInitPartArgs baseArgs, ScreensInitPartPony screensInitPart
    ) : base(baseArgs) {
      this.screensInitPart = screensInitPart;
    }

    public override void init() {
      base.init();
      screens.worldUnlock.onComplete(
        screen => {
          // The screen's game object is passed as the subscription owner.
          screen.watchedIncentivized.subscribe(
            screen.gameObject,
            _ => {
              analytics.report(new AE_RVWatchedForWorld(selectedWorld.value.name));
              // 600 is the unlock duration, which is ten minutes if counted in seconds.
              selectedWorld.value.unlockTimed(600);
              sc.backTo(screens.worldSelect.strict);
            }
          );
          screen.buyWithCoins.gameObject.SetActive(false);
        }
      );
    }

    protected override void onBillingSupported(
      Option<ISubscriptionHandler> subscriptions, ITLPSupportedIAB iab,
      ImmutableArray<WorldModel> wModels,
      LazyVal<UIClickForwarder> noAdsButton
    ) {
      base.onBillingSupported(subscriptions, iab, wModels, noAdsButton);
      // One tracker from the ponyScreen game object owns both subscriptions below, so they share
      // its lifetime.
      var disposable = screensInitPart.ponyScreen.gameObject.asDisposableTracker();
      screensInitPart.ponyScreen
        .buyAll.onClick.subscribe(disposable, _ => buyAllClicked(iab, false));
      screensInitPart.ponyScreen.onLockedItemClick.subscribe(
        disposable,
        _ => {
          analytics.report(new AE_UIButtonClick("Pony Locked Item"));
          // Passes the same false flag as the buy-all button path, so both entry points behave
          // alike.
          buyAllClicked(iab, false);
        }
      );
    }
  }
}
