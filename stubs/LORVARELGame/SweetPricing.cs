// Stand-in for the maker's game framework (com.beltelor.LORVARELGame.sweet_pricing): the price-testing service, which is never reached, so no variant arrives.
using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.LORVARELGame.sweet_pricing {
  public readonly struct StoreId {
    public readonly string id;
    public StoreId(string id) { this.id = id; }
    public override string ToString() => $"StoreId({id})";
  }

  public class Variant {
    public readonly string name;
    public Variant(string name) { this.name = name; }
    public override string ToString() => $"Variant({name})";
  }

  public interface ISweetPricing { Future<Variant> fetch(StoreId storeId); }

  public class SweetPricing : ISweetPricing {
    public static ISweetPricing create(ILog log, string appKey, IDictionary<string, string> userProperties) =>
      new SweetPricing();

    public Future<Variant> fetch(StoreId storeId) => Future<Variant>.async(out _);
  }

  public static class EditorSweetPricingCreator {
    public static Option<ISweetPricing> a(ISweetPricing original, ImmutableArray<IAP> iaps) => Option<ISweetPricing>.None;
  }

  public class SweetPricingProperties {
    public readonly ImmutableArray<IAP> iaps;
    public SweetPricingProperties(ImmutableArray<IAP> iaps) { this.iaps = iaps; }
  }

  public class SweetPricingInitialized {
    public readonly ISweetPricing agent;
    public readonly Variant variant;
    public readonly SweetPricingProperties properties;

    public SweetPricingInitialized(ISweetPricing agent, Variant variant, SweetPricingProperties properties) {
      this.agent = agent;
      this.variant = variant;
      this.properties = properties;
    }

    public override string ToString() => $"SweetPricingInitialized({variant})";
  }

  public static class SweetPricingExts {
    public static SweetPricingProperties toSweetPricingProperties(this IEnumerable<IAP> iaps, IAP.Store store, Variant v) =>
      new SweetPricingProperties(iaps.ToImmutableArray());
  }
}
