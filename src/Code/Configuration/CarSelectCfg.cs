/*
 * Holds car-select carousel layout settings together with a car-unlock model made of a cooldown
 * and an integer price range. The model's parser reads both from config keys. carUnlockPrice turns
 * the fraction of the cooldown still remaining into an index into the price range.
 */
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Data;

namespace Assets.Code.Configuration {
  public struct NewCarUnlockingModelCfg {
    public readonly Duration carUnlockCooldown;
    public readonly Range carUnlockPriceRange;

    public NewCarUnlockingModelCfg(Duration carUnlockCooldown, Range carUnlockPriceRange) {
      this.carUnlockCooldown = carUnlockCooldown;
      this.carUnlockPriceRange = carUnlockPriceRange;
    }

    /// <summary>
    /// Divides remaining time by the full cooldown in float, so 30 s left of a 120 s cooldown gives
    /// 0.25, which is wrapped in a Percentage and used to index the range. The local copy holds the
    /// range unchanged. A zero cooldown makes the float division give infinity or NaN instead of
    /// throwing.
    /// </summary>
    public int carUnlockPrice(Duration timeRemaining) {
      var carUnlockPriceRangeReversed = carUnlockPriceRange;
      return carUnlockPriceRangeReversed[new Percentage(((float)timeRemaining.millis / carUnlockCooldown.millis))];
    }
    
    public override string ToString() => $"{GetType().Name}[{nameof(carUnlockCooldown)}: {carUnlockCooldown}, {nameof(carUnlockPriceRange)}: {carUnlockPriceRange}]";
    
    public static readonly Config.Parser<NewCarUnlockingModelCfg> parser = 
      Config.configParser.flatMapTry((_, cfg) => 
        new NewCarUnlockingModelCfg(
          cfg.get(key: "car-unlock-cooldown", f: Duration.configParser),
          cfg.getIRange(key: "car-unlock-price-range")
      ));
  }

  public struct CarSelectCfg {
    public readonly uint itemsPerPage;
    public readonly int spaceBetweenSelectedAndAdjacentPages;
    public readonly int spaceBetweenOtherPages;
    public readonly float selectedPageItemsScale;
    public readonly float adjacentToSelectedPageItemsScale;
    public readonly float otherPagesItemsScale;
    public readonly bool wrapCarouselAround;
    public readonly NewCarUnlockingModelCfg newCarUnlockingModel;
    
    /// <summary>
    /// Parameter order differs from field order. The three float scales share a type, as do the two
    /// int spacings, so swapped positional arguments still compile; named arguments keep them
    /// straight.
    /// </summary>
    public CarSelectCfg(
      bool wrapCarouselAround, float selectedPageItemsScale, float adjacentToSelectedPageItemsScale, float otherPagesItemsScale, 
      int spaceBetweenSelectedAndAdjacentPages, int spaceBetweenOtherPages, uint itemsPerPage, NewCarUnlockingModelCfg newCarUnlockingModel
    ) {
      this.wrapCarouselAround = wrapCarouselAround;
      this.adjacentToSelectedPageItemsScale = adjacentToSelectedPageItemsScale;
      this.selectedPageItemsScale = selectedPageItemsScale;
      this.spaceBetweenSelectedAndAdjacentPages = spaceBetweenSelectedAndAdjacentPages;
      this.itemsPerPage = itemsPerPage;
      this.spaceBetweenOtherPages = spaceBetweenOtherPages;
      this.otherPagesItemsScale = otherPagesItemsScale;
      this.newCarUnlockingModel = newCarUnlockingModel;
    }

    public override string ToString() => $"{GetType().Name}[{nameof(itemsPerPage)}: {itemsPerPage}, {nameof(spaceBetweenSelectedAndAdjacentPages)}: {spaceBetweenSelectedAndAdjacentPages}, {nameof(spaceBetweenOtherPages)}: {spaceBetweenOtherPages}, {nameof(selectedPageItemsScale)}: {selectedPageItemsScale}, {nameof(adjacentToSelectedPageItemsScale)}: {adjacentToSelectedPageItemsScale}, {nameof(otherPagesItemsScale)}: {otherPagesItemsScale}, {nameof(wrapCarouselAround)}: {wrapCarouselAround}, {nameof(newCarUnlockingModel)}: {newCarUnlockingModel}, ]";
  }
}
