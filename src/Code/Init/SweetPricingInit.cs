/*
 * Starts fetching a pricing variant for a store as soon as it is built, then turns the fetched
 * variant into an initialized pricing object once the fetch has finished.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.sweet_pricing;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Init {
  public struct SweetPricingInit {
    public readonly ISweetPricing agent;
    public readonly StoreId storeId;
    public readonly Future<Variant> variant;

    public SweetPricingInit(ISweetPricing agent, StoreId storeId) {
      this.agent = agent;
      this.storeId = storeId;
      // The fetch starts in the constructor, so creating this struct begins the request.
      variant = agent.fetch(storeId);
    }

    public Option<SweetPricingInitialized> toInitialized(IAP.Store store, IEnumerable<IAP> iaps) {
      // The copy goes into a local because a lambda in a struct method cannot capture this.
      var agent = this.agent;
      // The variant value is None while the fetch is pending, so this returns None until the fetch
      // has finished.
      return variant.value.map(
        v => new SweetPricingInitialized(
          agent, v, iaps.toSweetPricingProperties(store, v)
        )
      );
    }
  }
}
