/*
 * Holds the game's serialized in-app purchase definitions and lists them for a given store. The
 * no-ads and full-game permanent purchases are included for every store, each wrapped with a name
 * built from the class and property name. For the Android store, the subscription plans are
 * appended with a "GameIAPs.subscriptionPlans." prefix. OnValidate validates both permanent
 * purchases and, when the plans asset is set, the subscription plans.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using AdvancedInspector;
using com.beltelor.LORVARELGame.android_billing;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.Purchases.sweet_pricing;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.macros;
using com.beltelor.LORVARELLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.GameType {
  [Serializable, AdvancedInspector(true)]
  public class GameIAPs: IMB_OnValidate {
    [SerializeField, FormerlySerializedAs("noAds")] private NoAdsIAP _noAds;
    [SerializeField, FormerlySerializedAs("fullGame")] private FullGameIAP _fullGame;
    [SerializeField, NotNull] private SubscriptionPlans _subscriptionPlans;

    public NoAdsIAP noAds => _noAds;
    public FullGameIAP fullGame => _fullGame;
    public SubscriptionPlans subscriptionPlans => _subscriptionPlans;

    /// <summary>
    /// The array is rebuilt on every access, so each call to all or OnValidate wraps the current
    /// field values.
    /// </summary>
    private UnvalidatedIAP[] baseIaps => new[] {
      new UnvalidatedIAP($"{nameof(GameIAPs)}.{nameof(noAds)}", noAds),
      new UnvalidatedIAP($"{nameof(GameIAPs)}.{nameof(fullGame)}", fullGame)
    };

    public UnvalidatedIAP[] all(IAP.StoreKind store) {
      var iaps = baseIaps;
      if (store == IAP.StoreKind.Android)
        iaps = iaps.concat(
          subscriptionPlans.assertIsSet(nameof(subscriptionPlans)).all
            .Select(a => a.withPrefix("GameIAPs.subscriptionPlans."))
            .ToArray()
        );
      return iaps;
    }

    public void OnValidate() {
      foreach (var iap in baseIaps) iap.iap.onValidate();
      subscriptionPlans?.onValidate();
    }

    [Serializable, AdvancedInspector(true)]
    public class NoAdsIAP: PermanentIAP {
      public NoAdsIAP(): base(
        new IAPListing { title = "Turn Ads Off - Forever!" }, new Price(149), "no_ads", Option<SweetPricingGroup>.None
      ) { }
    }
    [Serializable, AdvancedInspector(true)]
    public class FullGameIAP: PermanentIAP {
      public FullGameIAP(): base(
        new IAPListing { title = "Unlock All Content - Full Game Experience!" }, new Price(599), "all_content", Option<SweetPricingGroup>.None
      ) { }
    }
  }
}
