// Stand-in for the maker's game framework (com.beltelor.LORVARELGame.tlpiab): billing that answers unpaid. It is
// supported for its store and shows each IAP's declared price, but no purchase is ever paid and nothing is owned.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.android_billing;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.sweet_pricing;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.tlpiab {
  public class StorePrice {
    public readonly string price;
    public StorePrice(string price) { this.price = price; }
  }

  // The store's price is the one the game declares for the IAP.
  public class IAPState {
    public readonly Future<StorePrice> storePrice;
    public IAPState(Price price) { storePrice = Future.successful(new StorePrice($"${price.cents / 100}.{price.cents % 100:00}")); }
    // Nothing is ever bought here.
    public IRxVal<bool> isPurchasedBool() => RxVal.cached(false);
  }

  public interface IAPStateProvider {
    IAPState getState(IAP iap);
    IRxVal<bool> isPurchased(IAP iap);
  }

  public interface ITLPIAB : IAPStateProvider {
    Future<Option<ITLPSupportedIAB>> billingSupported { get; }
  }

  // Billing that works on this device.
  public interface ITLPSupportedIAB : IAPStateProvider {
    IAP.Store store { get; }
    void trackStoreView();
    Future<Either<string, Unit>> purchase(IAP iap);
    void restorePurchases();
  }

  public class IABOptions { }

  public class TLPIAB : ITLPSupportedIAB, ITLPIAB {
    readonly Dictionary<IAP, IAPState> states = new Dictionary<IAP, IAPState>();
    public IAP.Store store { get; }
    public Future<Option<ITLPSupportedIAB>> billingSupported { get; }

    TLPIAB(IAP.Store store) {
      this.store = store;
      billingSupported = Future.successful(F.some<ITLPSupportedIAB>(this));
    }

    public static ITLPIAB create(
      LORVARELAnalytics analytics, IABOptions options, ImmutableArray<IAP> iaps,
      Option<SweetPricingInitialized> sweetPricing, IAP.Store store
    ) => new TLPIAB(store);

    public IAPState getState(IAP iap) {
      if (!states.TryGetValue(iap, out var s)) states[iap] = s = new IAPState(iap.price(store.storeKind));
      return s;
    }

    public IRxVal<bool> isPurchased(IAP iap) => getState(iap).isPurchasedBool();
    public void trackStoreView() { }

    // The store takes no payment: every purchase ends unpaid.
    public Future<Either<string, Unit>> purchase(IAP iap) {
      UnityEngine.Debug.Log($"Billing: {iap.sku} not paid");
      return Future.successful(F.left<string, Unit>("The payment was not completed."));
    }

    // Nothing was ever paid, so there is nothing to restore.
    public void restorePurchases() => UnityEngine.Debug.Log("Billing: no purchases to restore");
    public override string ToString() => $"TLPIAB({store}, answers unpaid)";
  }
}

namespace com.beltelor.LORVARELGame.tlpiab.subscriptions {
  public interface ISubscriptionHandler {
    IRxVal<bool> subscriptionActive { get; }
    // True while it asks the store about the subscription.
    IRxVal<bool> contactingServer { get; }
  }

  // No subscription can be bought here, so none is ever active, and there is no store to ask.
  public class SubscriptionHandler : ISubscriptionHandler {
    public IRxVal<bool> subscriptionActive { get; } = RxVal.cached(false);
    public IRxVal<bool> contactingServer { get; } = RxVal.cached(false);

    public static readonly Option<Func<ITLPIAB, string, ImmutableList<SubscriptionIAP>, LORVARELAnalytics, SubscriptionHandler>>
      factory = F.some<Func<ITLPIAB, string, ImmutableList<SubscriptionIAP>, LORVARELAnalytics, SubscriptionHandler>>(
        (iab, name, plans, analytics) => new SubscriptionHandler()
      );
  }
}
