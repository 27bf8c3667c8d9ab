// Stand-in for the maker's game framework (com.beltelor.LORVARELGame.Purchases, android_billing): in-app purchase definitions (what could be sold, never a sale).
using System;
using com.beltelor.LORVARELGame.android_billing;
using com.beltelor.LORVARELGame.Purchases.sweet_pricing;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.unity_serialization;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Purchases {
  [Serializable] public abstract class IAP {
    public enum StoreKind : byte { Android, AmazonStore, IOS }

    public class Store {
      public readonly StoreKind storeKind;
      public Store(StoreKind storeKind) { this.storeKind = storeKind; }
      public override string ToString() => $"Store({storeKind})";
    }

    [SerializeField] IAPListing _listing = new IAPListing();
    [SerializeField] Price _price;
    [SerializeField] string _sku;
    Option<SweetPricingGroup> _pricingGroup = Option<SweetPricingGroup>.None;

    protected IAP() { }

    protected IAP(IAPListing listing, Price price, string sku, Option<SweetPricingGroup> pricingGroup) {
      _listing = listing;
      _price = price;
      _sku = sku;
      _pricingGroup = pricingGroup;
    }

    public IAPListing listing => _listing;
    public string sku => _sku;
    public Option<SweetPricingGroup> pricingGroup => _pricingGroup;
    public Price price(StoreKind store) => _price;

    public virtual void onValidate() {
      if (string.IsNullOrEmpty(_sku)) Debug.LogError($"{GetType().Name} has no sku");
    }

    public override string ToString() => $"{GetType().Name}({_sku}, {_price})";
  }

  [Serializable] public class PermanentIAP : IAP {
    public PermanentIAP() { }
    public PermanentIAP(IAPListing listing, Price price, string sku, Option<SweetPricingGroup> pricingGroup)
      : base(listing, price, sku, pricingGroup) { }
  }

  [Serializable] public class ConsumableIAP : IAP { }

  [Serializable] public class VirtualCurrencyIAP : IAP {
    [SerializeField] int _amount, _extraAmount;
    public int amount => _amount;
    public int extraAmount => _extraAmount;
    public int totalAmount => _amount + _extraAmount;
  }

  public class SubscriptionIAP : IAP {
    public static class GooglePlay {
      public enum BillingPeriod : byte { WEEK, MONTH, THREE_MONTHS, SIX_MONTHS, YEAR }
    }

    public readonly GooglePlay.BillingPeriod billingPeriod;
    public readonly UnityOptionUInt androidFreeTrial;

    public SubscriptionIAP(
      IAPListing listing, Price price, string androidSku, Option<SweetPricingGroup> pricingGroup,
      GooglePlay.BillingPeriod billingPeriod, UnityOptionUInt androidFreeTrial
    ) : base(listing, price, androidSku, pricingGroup) {
      this.billingPeriod = billingPeriod;
      this.androidFreeTrial = androidFreeTrial;
    }

    public static void validateFreeTrial(UnityOptionUInt freeTrial) {
      foreach (var days in freeTrial.value)
        if (days == 0) Debug.LogError("A free trial of 0 days: leave it unset instead");
    }
  }

  public class UnvalidatedIAP {
    public readonly string name;
    public readonly IAP iap;

    public UnvalidatedIAP(string name, IAP iap) {
      this.name = name;
      this.iap = iap;
    }

    public UnvalidatedIAP withPrefix(string prefix) => new UnvalidatedIAP(prefix + name, iap);
    public override string ToString() => $"UnvalidatedIAP({name}, {iap})";
  }
}

namespace com.beltelor.LORVARELGame.Purchases.sweet_pricing {
  [Serializable] public class SweetPricingGroup {
    [SerializeField] string _name;
    public string name => _name;
    public override string ToString() => $"SweetPricingGroup({_name})";
  }

  [Serializable] public class SweetPricingGroupOption : UnityOption<SweetPricingGroup> {
    public static implicit operator Option<SweetPricingGroup>(SweetPricingGroupOption o) =>
      o == null ? Option<SweetPricingGroup>.None : o.value;
  }
}

namespace com.beltelor.LORVARELGame.android_billing {
  [Serializable] public class IAPListing {
    public string title;
    public override string ToString() => $"IAPListing({title})";
  }

  [Serializable] public struct Price {
    [SerializeField] int _cents;
    public Price(int cents) { _cents = cents; }
    public int cents => _cents;
    public override string ToString() => $"Price({_cents}c)";
  }
}
