/*
 * Groups coin prices: a nested Lottery with box and additional-car prices, a world coin price, and
 * a list of screens for the buy box.
 */
using System;
using System.Collections.Immutable;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Data;

namespace Assets.Code.Configuration {
  public struct CoinsSettings {
    public readonly Lottery lottery;
    public readonly Int32 worldCoinPrice;
    /// <summary>
    /// A default-constructed CoinsSettings leaves this ImmutableArray in its default state, where
    /// Length and enumeration throw, so build it through the constructor.
    /// </summary>
    public readonly ImmutableArray<ScreensEnum> screensToShowBuyBox;

    public CoinsSettings(Lottery lottery, Int32 worldCoinPrice, ImmutableArray<ScreensEnum> screensToShowBuyBox) {
      this.lottery = lottery;
      this.worldCoinPrice = worldCoinPrice;
      this.screensToShowBuyBox = screensToShowBuyBox;
    }
    
    public override string ToString() => $"{GetType().Name}[{nameof(lottery)}: {lottery}, {nameof(worldCoinPrice)}: {worldCoinPrice}, {nameof(screensToShowBuyBox)}: {screensToShowBuyBox}, ]";

    /// <summary>
    /// A plain pair of Int32 prices with no validation; negative values are kept as given.
    /// </summary>
    public struct Lottery {
      public readonly Int32 boxPrice;
      public readonly Int32 additionalCarPrice;
      
      public Lottery(Int32 boxPrice, Int32 additionalCarPrice) {
        this.boxPrice = boxPrice;
        this.additionalCarPrice = additionalCarPrice;
      }
      
      public override string ToString() => $"{GetType().Name}[{nameof(boxPrice)}: {boxPrice}, {nameof(additionalCarPrice)}: {additionalCarPrice}]";
    }
  }


}
