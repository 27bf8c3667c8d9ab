/*
 * Holds three fuel settings and builds them from config. The static parser reads an integer key,
 * an integer-seconds key and a boolean key, then passes them to the constructor.
 */
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Data;

namespace Assets.Code.Configuration {
  public struct AdvancedSettings {
    public readonly int maxFuel;
    public readonly Duration fuelWait;
    public readonly bool freeRefills;
    
    public AdvancedSettings(int maxFuel, Duration fuelWait, bool freeRefills) {
      this.maxFuel = maxFuel;
      this.fuelWait = fuelWait;
      this.freeRefills = freeRefills;
    }

    public override string ToString() => $"{GetType().Name}[{nameof(maxFuel)}: {maxFuel}, {nameof(fuelWait)}: {fuelWait}, {nameof(freeRefills)}: {freeRefills}, ]";

    /// <summary>
    /// fuel-wait-seconds is read as a whole number and converted with Duration.fromSeconds, so 90
    /// in config yields a ninety-second fuelWait.
    /// </summary>
    public static readonly Config.Parser<AdvancedSettings> parser = 
      Config.configParser.flatMapTry((_, cfg) =>
        new AdvancedSettings(
          maxFuel: cfg.getInt("max-fuel"),
          fuelWait: Duration.fromSeconds(cfg.getInt("fuel-wait-seconds")),
          freeRefills: cfg.getBool("free-refills")
        )
      );
  }
}
