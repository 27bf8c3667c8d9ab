// The game's generated app-part data: the build bakes in no keys for these services.
using com.beltelor.LORVARELGame.sweet_pricing;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Generated {
  /// <summary>
  /// Keeps each service's keys as an Option. Both are None here, so code that reads them finds no
  /// key to use.
  /// </summary>
  public static class AppPartCodeGenerated {
    /// <summary>
    /// This is an immutable holder whose readonly fields are set once in the constructor, and the
    /// same goes for SweetPricingData.
    /// </summary>
    public class PacketZoomData {
      public readonly string appId, apiKey;
      public PacketZoomData(string appId, string apiKey) { this.appId = appId; this.apiKey = apiKey; }
    }

    public class SweetPricingData {
      public readonly string appKey;
      public readonly StoreId storeId;
      public SweetPricingData(string appKey, StoreId storeId) { this.appKey = appKey; this.storeId = storeId; }
    }

    public static readonly Option<PacketZoomData> PacketZoom = Option<PacketZoomData>.None;
    public static readonly Option<SweetPricingData> SweetPricing = Option<SweetPricingData>.None;
  }
}
