/*
 * Game-type settings for a variant that sells a fuel refill as a consumable purchase, with an
 * optional sweet pricing group for it, and that carries neither mini-game nor customization data.
 */
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using JetBrains.Annotations;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.Purchases.sweet_pricing;
using com.beltelor.LORVARELLib.Functional;
using Assets.Code.Cars.Customizable;
using Assets.Code.MiniGames;
using UnityEngine;
using UnityEngine.Serialization;
using Option = com.beltelor.LORVARELLib.Functional.Option;
using UnityOption = com.beltelor.LORVARELLib.unity_serialization.UnityOption;
using UnityOptionFloat = com.beltelor.LORVARELLib.unity_serialization.UnityOptionFloat;
using UnityOptionUIntArray = com.beltelor.LORVARELLib.unity_serialization.UnityOptionUIntArray;

namespace Assets.Code.GameType {
  public class DataForGameTypeAdvanced : DataForGameType {
    [SerializeField, FormerlySerializedAs("refillFuel")] ConsumableIAP _refillFuel;
    public ConsumableIAP refillFuel => _refillFuel;
    [SerializeField] SweetPricingGroupOption _refillFuelSweetPricing;
    public Option<SweetPricingGroup> refillFuelSweetPricing => _refillFuelSweetPricing;

    public override Option<MiniGamesData> miniGamesData => Option<MiniGamesData>.None;

    public override Option<CustomizationData> customizationData => F.none<CustomizationData>();

    public override IEnumerable<UnvalidatedIAP> allIAPs(IAP.Store store) {
      var refillFuelId = new UnvalidatedIAP($"{nameof(DataForGameTypeAdvanced)}.{nameof(refillFuel)}", refillFuel);
      // The refill is labelled "DataForGameTypeAdvanced.refillFuel" and comes after all base
      // entries, that is after the game IAPs and the world IAPs.
      return base.allIAPs(store).Concat(refillFuelId);
    }
  }
}
