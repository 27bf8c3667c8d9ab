// Stand-in for the maker's game framework (com.beltelor.LORVARELGame.tlpiab): billing that is never supported; nothing is owned and no purchase completes.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.LORVARELGame.Analytics;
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

  // The store never answers, so the price stays unknown.
  public class IAPState {
    public readonly Future<StorePrice> storePrice = Future<StorePrice>.async(out _);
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

  // Billing that works on this device; the stand-in never has one.
  public interface ITLPSupportedIAB : IAPStateProvider {
    IAP.Store store { get; }
    void trackStoreView();
    Future<Either<string, Unit>> purchase(IAP iap);
    void restorePurchases();
  }

  public class IABOptions { }

  public class TLPIAB : ITLPIAB {
    readonly Dictionary<IAP, IAPState> states = new Dictionary<IAP, IAPState>();
    readonly IAP.Store store;
    public Future<Option<ITLPSupportedIAB>> billingSupported { get; } =
      Future.successful(Option<ITLPSupportedIAB>.None);

    TLPIAB(IAP.Store store) { this.store = store; }

    public static ITLPIAB create(
      LORVARELAnalytics analytics, IABOptions options, ImmutableArray<IAP> iaps,
      Option<SweetPricingInitialized> sweetPricing, IAP.Store store
    ) => new TLPIAB(store);

    public IAPState getState(IAP iap) {
      if (!states.TryGetValue(iap, out var s)) states[iap] = s = new IAPState();
      return s;
    }

    public IRxVal<bool> isPurchased(IAP iap) => getState(iap).isPurchasedBool();
    public override string ToString() => $"TLPIAB({store}, billing unsupported)";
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
