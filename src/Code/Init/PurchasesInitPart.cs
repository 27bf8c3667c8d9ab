// The game's purchases part: once billing works, its buttons buy a world, the whole game or no ads,
// each behind the parental gate when the game uses one.
using System;
using System.Collections.Immutable;
using Assets.Code.Models;
using Assets.Code.Screens;
using Assets.Code.Screens.Factories;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELGame.tlpiab.subscriptions;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Init {
  /// <summary>
  /// Wires the purchase buttons only after the store reports billing as supported; every purchase
  /// goes through purchaseItem, which can send the player through the parental gate screen first.
  /// </summary>
  public class PurchasesInitPart {
    protected readonly PurchasesInitPartArgs args;
    /// <summary>
    /// Holds the button-click subscriptions made in onBillingSupported.
    /// </summary>
    protected readonly DisposableTracker tracker = new DisposableTracker();

    public PurchasesInitPart(PurchasesInitPartArgs args) { this.args = args; }

    // True while the subscription handler asks the store; false when there is none.
    public IRxVal<bool> contactingServer => args.subscriptions.fold(RxVal.cached(false), s => s.contactingServer);
    protected ScreensBinding.Init screens => args.screens;
    protected LORVARELAnalytics analytics => args.analytics;
    protected ScreensInitPart screensInitPart => args.screensInitPart;
    protected ScreenController sc => screensInitPart.sc;
    protected IRxRef<WorldModel> selectedWorld => screensInitPart.selectedWorld;
    protected Option<ITLPIAB> tlpIabOpt => args.lorvarelIab;
    protected LazyVal<DialogFactory> dialogFactory => args.dialogFactory;
    protected bool useParentalGate => screensInitPart.useParentalGate;
    /// <summary>
    /// The screen opened after a world is bought; subclasses may override it.
    /// </summary>
    protected virtual IUsableScreen afterBuyingWorld => screens.carSelect.strict.value;

    /// <summary>
    /// Does nothing when there is no store; otherwise it waits for the billing check and goes on
    /// only when that check yields a supported store.
    /// </summary>
    public virtual void init() {
      foreach (var iab in tlpIabOpt) {
        iab.billingSupported.onComplete(supported => {
          foreach (var s in supported) onBillingSupported(args.subscriptions, s, args.wModels, args.noAds);
        });
      }
    }

    protected virtual void onBillingSupported(
      Option<ISubscriptionHandler> subscriptions, ITLPSupportedIAB iab, ImmutableArray<WorldModel> wModels,
      LazyVal<UIClickForwarder> noAdsButton
    ) {
      // Runs once the world-unlock screen is available.
      screens.worldUnlock.onComplete(screen => {
        screen.buyOneItem.onClick.subscribe(tracker, _ => {
          // The world is read at click time, so the purchase is for whichever world is selected at
          // that moment.
          var world = selectedWorld.value;
          purchaseItem(sc, useParentalGate, analytics, iab, world.binding.iapData, screens, dialogFactory)
            .onComplete(bought => {
              // A cancelled or failed purchase leaves the screens as they are; purchaseItem has
              // already shown any failure dialog.
              if (!bought) return;
              world.unlockPermanently();
              // Steps back to world select first and then opens the next screen on top of it,
              // rather than stacking it over the unlock screen.
              sc.backTo(screens.worldSelect.strict);
              sc.goToNextScreen(afterBuyingWorld);
            });
        });
        // False because this click has not passed a gate yet, so the gate is shown whenever the
        // game uses one.
        screen.buyAllContent.onClick.subscribe(tracker, _ => buyAllClicked(iab, false));
        screen.setAllContentPrice(iab.getState(args.iaps.fullGame));
      });
      screens.worldSelect.onComplete(screen => {
        screen.buyAllContentActive = true;
        screen.buyAllContent.onClick.subscribe(tracker, _ => buyAllClicked(iab, false));
      });
      // The no-ads result is not used here; any failure is only shown in the dialog.
      noAdsButton.onComplete(button => button.onClick.subscribe(tracker, _ =>
        purchaseItem(sc, useParentalGate, analytics, iab, args.iaps.noAds, screens, dialogFactory)
      ));
    }

    // Buys the whole game; afterParentalGate skips a gate the player has just passed.
    protected void buyAllClicked(ITLPSupportedIAB iab, bool afterParentalGate) =>
      purchaseItem(sc, useParentalGate && !afterParentalGate, analytics, iab, args.iaps.fullGame, screens, dialogFactory);

    /// <summary>
    /// Returns the same default options for every store.
    /// </summary>
    public static IABOptions iabOptions(IAP.Store store) => new IABOptions();

    // Completes with whether the item was bought; a failed purchase is told in a dialog.
    public static Future<bool> purchaseItem(
      ScreenController sc, bool useParentalGate, LORVARELAnalytics analytics, ITLPSupportedIAB iab, IAP iap,
      ScreensBinding.Init screens, LazyVal<DialogFactory> dialogFactory, Action onCancel = null
    ) => Future<bool>.async(promise => {
      // A left result is a failure: it is shown in a dialog and the future completes false, while
      // a right result completes it true.
      void buy() => iab.purchase(iap).onComplete(result => {
        if (result.isLeft) dialogFactory.strict.createShortInfo($"Purchase failed: {result.__unsafeGetLeft}", "Close");
        promise.complete(result.isRight);
      });
      // With the gate on, buy runs only as the gate's callback, so the future stays pending until
      // the gate is passed.
      if (!useParentalGate) { buy(); return; }
      sc.goToNextScreen(screens.parentalGate.strict.show(buy, $"purchase {iap.sku}"));
    });
  }
}
