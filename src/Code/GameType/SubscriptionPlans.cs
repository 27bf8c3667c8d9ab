/*
 * Defines three serialized subscription tiers and turns them into store subscription products on
 * demand. Each SubscriptionPlan stores a price, an Android SKU and a Google Play billing period.
 * SubscriptionPlans shares one listing and one free-trial setting across all three tiers. The
 * private constructor sets up lazy values that build each SubscriptionIAP when it is first read.
 * plans combines the three tiers into a non-empty immutable list in fixed order: plan0, plan1,
 * plan2.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELGame.android_billing;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.Purchases.sweet_pricing;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.macros;
using com.beltelor.LORVARELLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.GameType {
  [Serializable]
  public class SubscriptionPlan {
    [SerializeField] private Price _price;
    [SerializeField] private string _androidSku;
    [SerializeField] private SubscriptionIAP.GooglePlay.BillingPeriod _googlePlayBillingPeriod;

    public Price price => _price;
    public string androidSku => _androidSku;
    public SubscriptionIAP.GooglePlay.BillingPeriod googlePlayBillingPeriod => _googlePlayBillingPeriod;

    public SubscriptionPlan(
      Price price, string androidSku, SubscriptionIAP.GooglePlay.BillingPeriod googlePlayBillingPeriod
    ) {
      _price = price;
      _androidSku = androidSku;
      _googlePlayBillingPeriod = googlePlayBillingPeriod;
    }
  }

  [CreateAssetMenu(fileName = "Subscription Plans", menuName = "Game/Subscription Plans")]
  public class SubscriptionPlans: ScriptableObject {
    [SerializeField] private IAPListing _listing = new IAPListing { title = "Unlock all Brightwater Games" };

    /// <summary>
    /// The default is a set value of 7. onValidate passes this field to
    /// SubscriptionIAP.validateFreeTrial.
    /// </summary>
    [SerializeField] private UnityOptionUInt _freeTrial = new UnityOptionUInt(7u.some());

    [SerializeField] private SubscriptionPlan _plan0 = new SubscriptionPlan(
      new Price(149), "subscription_plan_0", SubscriptionIAP.GooglePlay.BillingPeriod.MONTH
    );
    [SerializeField] private SubscriptionPlan _plan1 = new SubscriptionPlan(
      new Price(399), "subscription_plan_1", SubscriptionIAP.GooglePlay.BillingPeriod.SIX_MONTHS
    );
    [SerializeField] private SubscriptionPlan _plan2 = new SubscriptionPlan(
      new Price(599), "subscription_plan_2", SubscriptionIAP.GooglePlay.BillingPeriod.YEAR
    );
    private readonly LazyVal<SubscriptionIAP> plan0L, plan1L, plan2L;
    public SubscriptionIAP plan0 => plan0L.strict;
    public SubscriptionIAP plan1 => plan1L.strict;
    public SubscriptionIAP plan2 => plan2L.strict;
    public ImmutableList<SubscriptionIAP> plans => plansL.strict;
    private readonly LazyVal<NonEmpty<ImmutableList<SubscriptionIAP>>> plansL;

    private SubscriptionPlans() {
      // The local function reads _listing and _freeTrial only when a lazy value is first
      // evaluated, so it uses the values Unity deserialized into the asset. Once built, each
      // result is cached, and later edits to the serialized fields are not reflected in it.
      SubscriptionIAP toIAP(SubscriptionPlan plan) => new SubscriptionIAP(
        listing: _listing,
        price: plan.price,
        androidSku: plan.androidSku,
        pricingGroup: Option<SweetPricingGroup>.None,
        billingPeriod: plan.googlePlayBillingPeriod,
        androidFreeTrial: _freeTrial
      );

      plan0L = F.lazy<SubscriptionIAP>(() => toIAP(_plan0));
      plan1L = F.lazy<SubscriptionIAP>(() => toIAP(_plan1));
      plan2L = F.lazy<SubscriptionIAP>(() => toIAP(_plan2));
      // Reading plans forces all three plan lazies. The list always holds exactly three items, so
      // the non-empty conversion always has a value to get.
      plansL = F.lazy(() => ImmutableList.Create(plan0, plan1, plan2).toNonEmpty().get);
    }

    /// <summary>
    /// Names are plan0, plan1 and plan2 by list position. GameIAPs prepends its own prefix to them.
    /// </summary>
    public IEnumerable<UnvalidatedIAP> all => plans.Select((plan, idx) => new UnvalidatedIAP($"plan{idx}", plan));

    public void onValidate() {
      SubscriptionIAP.validateFreeTrial(_freeTrial);
    }

  }
}
