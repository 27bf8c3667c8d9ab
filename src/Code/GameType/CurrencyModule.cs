/*
 * Gathers a game's coin-shop setup into one asset made from Unity's Create menu: the coin packs on
 * sale, the lottery screen prefab and button, the buy-coins and buy-box screens, the coin view and
 * the daily rewards. Other code reads it through public fields and two wrapping properties, and
 * buyCoins hands out the serialized pack list as an immutable list so callers cannot change its
 * contents.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using AdvancedInspector;
using Assets.Code.Currency;
using Assets.Code.Screens.Coins;
using Assets.Code.Screens.Lottery;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.Purchases.sweet_pricing;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using Assets.Code.Daily;
using com.beltelor.LORVARELLib.validations;
using UnityEngine;
using UnityEngine.Serialization;
using ImmutableList = System.Collections.Immutable.ImmutableList;
using Option = com.beltelor.LORVARELLib.Functional.Option;
using UnityOption = com.beltelor.LORVARELLib.unity_serialization.UnityOption;
using UnityOptionFloat = com.beltelor.LORVARELLib.unity_serialization.UnityOptionFloat;
using UnityOptionUIntArray = com.beltelor.LORVARELLib.unity_serialization.UnityOptionUIntArray;

namespace Assets.Code.GameType {
  [CreateAssetMenu(menuName = "Game/Currency module"), AdvancedInspector]
  public class CurrencyModule : ScriptableObject {
    [SerializeField, FormerlySerializedAs("buyCoins")] List<VirtualCurrencyIAP> _buyCoins;
    readonly LazyVal<ImmutableList<VirtualCurrencyIAP>> _buyCoinsL;
    public ImmutableList<VirtualCurrencyIAP> buyCoins => _buyCoinsL.strict;

    [SerializeField, FormerlySerializedAs("lotteryScreen")] LotteryScreen _lotteryScreenPrefab;
    public TagPrefab<LotteryScreen> lotteryScreenPrefab => _lotteryScreenPrefab.toTag();
    public BuyBoxButton lotteryButton;
    public BuyCoinsScreen buyCoinsScreen;
    public BuyBoxScreen buyBoxScreen;

    [FormerlySerializedAs("currencyManager")]
    public GameCoinsView gameCoinsView;

    public DailyRewards dailyRewards;

    CurrencyModule() {
      // The lambda reads _buyCoins only when the lazy value is evaluated, not here, since Unity
      // fills serialized fields after the constructor runs; ImmutableList.CreateRange throws if
      // the list is null.
      _buyCoinsL = F.lazy(() => ImmutableList.CreateRange(_buyCoins));
    }
  }
}
