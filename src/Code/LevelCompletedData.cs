// The game's result of one played level, as the play screen reports it when the level ends.
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using Assets.Code.Models;

namespace Assets.Code {
  public class LevelCompletedData {
    public readonly bool won, testModeRestart;
    public readonly int coins, stars;
    public readonly float time, framesPerSecond, distance, maxSpeed;
    public readonly Option<AdvancedCarLevelData> advancedData;
    public readonly Option<FinishPlace> finishPlaceOpt;
    public readonly Option<float> coinMultiplier;
    // How many times the level has been won, this time included; the world sets it on completion.
    public readonly IRxRef<uint> finishedTimes = RxRef.a(0u);

    public LevelCompletedData(
      bool won, int coins, int stars, float time, float framesPerSecond, Option<AdvancedCarLevelData> advancedData,
      float distance, float maxSpeed, Option<FinishPlace> finishPlaceOpt, Option<float> coinMultiplier, bool testModeRestart
    ) {
      this.won = won;
      this.coins = coins;
      this.stars = stars;
      this.time = time;
      this.framesPerSecond = framesPerSecond;
      this.advancedData = advancedData;
      this.distance = distance;
      this.maxSpeed = maxSpeed;
      this.finishPlaceOpt = finishPlaceOpt;
      this.coinMultiplier = coinMultiplier;
      this.testModeRestart = testModeRestart;
    }

    public override string ToString() =>
      $"LevelCompletedData(won: {won}, coins: {coins}, stars: {stars}, time: {time}, place: {finishPlaceOpt})";
  }

  // The tricks an advanced car did in a level, and whether its run was perfect.
  public class AdvancedCarLevelData {
    public readonly uint backflips, frontflips;
    public readonly bool perfectRun;
    public AdvancedCarLevelData(uint backflips, uint frontflips, bool perfectRun) {
      this.backflips = backflips;
      this.frontflips = frontflips;
      this.perfectRun = perfectRun;
    }
  }
}
