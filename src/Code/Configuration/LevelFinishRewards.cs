/*
 * Holds level-finish reward settings: a base car-winning chance, coins per unit, a float
 * random-bar range, a list of unsigned counts for guaranteed car wins, and a rewarded-finish
 * cooldown.
 */
using System.Collections.Immutable;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code.Configuration {
  public struct LevelFinishRewards {
    public readonly float baseCarWinningChance;
    public readonly float coinsPerUnit;
    public readonly FRange randomBar;
    public readonly ImmutableArray<uint> guaranteedCarWinningAfter;
    public readonly Duration finishRewardedCooldown;
    
    /// <summary>
    /// Parameter order differs from field order: guaranteedCarWinningAfter comes second and sits
    /// between two floats, so positional calls must follow this signature.
    /// </summary>
    public LevelFinishRewards(
      float baseCarWinningChance, ImmutableArray<uint> guaranteedCarWinningAfter, float coinsPerUnit, FRange randomBar, Duration finishRewardedCooldown
    ) {
      this.baseCarWinningChance = baseCarWinningChance;
      this.guaranteedCarWinningAfter = guaranteedCarWinningAfter;
      this.coinsPerUnit = coinsPerUnit;
      this.randomBar = randomBar;
      this.finishRewardedCooldown = finishRewardedCooldown;
    }

    public override string ToString() {
      return $"{GetType().Name}[{nameof(baseCarWinningChance)}: {baseCarWinningChance}, {nameof(guaranteedCarWinningAfter)}: {guaranteedCarWinningAfter}, {nameof(coinsPerUnit)}: {coinsPerUnit}, {nameof(randomBar)}: {randomBar}, {nameof(finishRewardedCooldown)}: {finishRewardedCooldown}, ]";
    }
  }

}
