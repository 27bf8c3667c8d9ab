
/*
 * Wraps a single unsigned world coin price and prints it by field name.
 */
namespace Assets.Code.Configuration {
  public struct WorldBuyScreen {
    public readonly uint worldCoinPrice;
  
    public WorldBuyScreen(uint worldCoinPrice) {
      this.worldCoinPrice = worldCoinPrice;
    }
    
    public override string ToString() => $"{GetType().Name}[{nameof(worldCoinPrice)}: {worldCoinPrice}, ]";
  }
}
