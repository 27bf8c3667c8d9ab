/*
 * Game-type settings for a variant with a coin shop: it adds optional mini games, the currency
 * module, car customization data and local fallback values for the car-winning chance and
 * guaranteed-win counts, which the inspector warns apply only when server configs cannot be
 * downloaded. allIAPs extends the base list with one entry per coin pack from the currency module.
 */
using System.Collections.Generic;
using System.Linq;
using AdvancedInspector;
using Assets.Code.Cars.Customizable;
using Assets.Code.MiniGames;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using JetBrains.Annotations;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using UnityEngine.Serialization;
using UnityOptionFloat = com.beltelor.LORVARELLib.unity_serialization.UnityOptionFloat;
using UnityOption = com.beltelor.LORVARELLib.unity_serialization.UnityOption;
using UnityOptionUIntArray = com.beltelor.LORVARELLib.unity_serialization.UnityOptionUIntArray;

namespace Assets.Code.GameType {
  public class DataForGameTypeFKR : DataForGameType {
    const string warningForConfigValueOverride = "This value will only be used if the game won't be able to download configs from the server. If you set this, make sure the same settings are set in the server configuration";
    [SerializeField] UnityOptionMiniGames _miniGamesData;
    public override Option<MiniGamesData> miniGamesData => _miniGamesData;
    [FormerlySerializedAs("currencyModule"), SerializeField] CurrencyModule _currencyModule;
    public CurrencyModule currencyModule => _currencyModule;

    [SerializeField, Help(HelpType.Warning, warningForConfigValueOverride)] UnityOptionFloat _baseCarWinningChanceOpt;
    [SerializeField, Help(HelpType.Warning, warningForConfigValueOverride)] UnityOptionUIntArray _guaranteedCarWinningAfterOpt;
    public UnityOptionFloat baseCarWinningChanceOpt => _baseCarWinningChanceOpt;
    public UnityOptionUIntArray guaranteedCarWinningAfterOpt => _guaranteedCarWinningAfterOpt;
    [SerializeField, NotNull]
    UnityOptionCustomizationData _customizableCarData;
    /// <summary>
    /// Unwraps the serialized option, so an unset field gives no customization data.
    /// </summary>
    public override Option<CustomizationData> customizationData => _customizableCarData.value;

    #region iaps

    public override IEnumerable<UnvalidatedIAP> allIAPs(IAP.Store store) {
      var iaps = base.allIAPs(store);
      // Appends the packs in order with 1-based labels, so the first is
      // "DataForGameTypeAdvanced.buyCoin1"; with no packs the base sequence is returned as is, and
      // an unassigned currency module throws.
      for (var i = 0; i < currencyModule.buyCoins.Count; i++) {
        var buyCoinIap = currencyModule.buyCoins[i];
        iaps = iaps.Concat(
          new UnvalidatedIAP($"{nameof(DataForGameTypeAdvanced)}.{"buyCoin"}{i + 1}", buyCoinIap)
        );
      }
      return iaps;
    }
    #endregion
  }
}
