// The game's world as the player has it: unlocks, level progress, results and the world's level data.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Models {
  /// <summary>
  /// One world's player state: unlock flags, and per-level play counts, win counts, best times and
  /// star bits. All of it is kept as player prefs under keys built from the binding's prefix,
  /// except the star total, which is held in memory, rebuilt from those prefs here and kept up to
  /// date by levelCompleted.
  /// </summary>
  public class WorldModel {
    // A level made of block scenes, loaded additively and placed one after another.
    public class BlockLevelData {
      public struct BlockLevel {
        public readonly string scenePath;
        public readonly Vector2 offset;
        public BlockLevel(string scenePath, Vector2 offset) { this.scenePath = scenePath; this.offset = offset; }
      }

      /// <summary>
      /// The world's block scenes in the order they are placed.
      /// </summary>
      public readonly ImmutableArray<BlockLevel> levelData;
      public readonly string worldDataScenePath;
      public readonly bool supportsEnemyBikers;

      public BlockLevelData(ImmutableArray<BlockLevel> levelData, string worldDataScenePath, bool supportsEnemyBikers) {
        this.levelData = levelData;
        this.worldDataScenePath = worldDataScenePath;
        this.supportsEnemyBikers = supportsEnemyBikers;
      }
    }

    public readonly WorldBinding binding;
    public readonly int id;
    public readonly NonEmpty<ImmutableList<CarsSkinModel>> carsSkinModels;
    public readonly Option<IAPState> purchaseInfoOpt;
    readonly IRxVal<bool> purchased;
    readonly PrefVal<bool> unlockedPermanently;
    readonly PrefVal<DateTime> unlockedTill;
    readonly PrefVal<int> _levelsCompleted;
    readonly IRxRef<int> _totalStars;
    /// <summary>
    /// Held only in memory; unlike the other unlock sources it is never written to prefs.
    /// </summary>
    bool unlockedTemporary;

    public WorldModel(
      Option<IAPStateProvider> iab, WorldBinding binding, LORVARELAnalytics analytics, CarsSkinModel.Factory createModel
    ) {
      this.binding = binding;
      // Constructing a world registers it, so ids are indices in construction order and every
      // construction adds a new entry.
      id = WorldsModel.instance.add(this);
      // toNonEmpty gives an option that .get unwraps, so this relies on the binding listing at
      // least one car.
      carsSkinModels = binding.cars.a.Select(c => createModel(c)).ToImmutableList().toNonEmpty().get;
      purchaseInfoOpt = iab.map(p => p.getState(binding.iapData));
      // With no purchase provider the world counts as never purchased.
      purchased = iab.fold(RxVal.cached(false), p => p.isPurchased(binding.iapData));
      unlockedPermanently = PrefVal.player.boolean(key("unlocked"), false);
      // The MinValue default keeps isUnlockedTimed false until unlockTimed is called.
      unlockedTill = PrefVal.player.dateTime(key("unlocked-till"), DateTime.MinValue);
      _levelsCompleted = PrefVal.player.integer(key("levels-completed"), 0);
      // Sums the set star bits of every level, e.g. level 0 stored as 0b0011 and level 1 as 0b1000
      // start the total at 3.
      _totalStars = RxRef.a(Enumerable.Range(0, binding.numberOfLevels).Sum(i => stars(new LevelId(i))));
    }

    /// <summary>
    /// For prefix w1, key("unlocked") is "world|w1|unlocked" and levelKey(new LevelId(2), "won") is
    /// "world|w1|level-2|won".
    /// </summary>
    string key(string name) => $"world|{binding.prefix}|{name}";
    string levelKey(LevelId level, string name) => key($"level-{level.value}|{name}");

    public string name => binding.title;
    public LevelId lastLevel => new LevelId(binding.numberOfLevels - 1);
    /// <summary>
    /// The first unlockedCarCount cars are the ones car select treats as playable from the start.
    /// </summary>
    public IEnumerable<CarsSkinModel> carsSkinModelsWithoutDefaultCars => carsSkinModels.a.Skip(binding.unlockedCarCount);
    public IOnLevelLoad[] onLoadCallbacks => binding.onLoadCallbacks;

    // How many levels in a row, from the first, have been won.
    public IRxRef<int> levelsCompleted => _levelsCompleted;
    public IRxVal<int> totalStars => _totalStars;

    public bool isUnlocked => unlockedTemporary || unlockedPermanently.value || purchased.value;
    /// <summary>
    /// Uses the local clock, the same one unlockTimed(float) adds to.
    /// </summary>
    public bool isUnlockedTimed => DateTime.Now < unlockedTill.value;

    public void unlockPermanently() => unlockedPermanently.value = true;
    // Until the game closes.
    public void unlockTemporary() => unlockedTemporary = true;
    public void unlockTimed(DateTime till) => unlockedTill.value = till;
    /// <summary>
    /// Counts from now, e.g. 3600 seconds unlocks until an hour after the call.
    /// </summary>
    public void unlockTimed(float seconds) => unlockTimed(DateTime.Now.AddSeconds(seconds));

    // A level can be played once every level before it has been won; the world's end is no level.
    public bool canPlayLevel(LevelId level) =>
      level.value >= 0 && level.value < binding.numberOfLevels && level.value <= _levelsCompleted.value;

    /// <summary>
    /// Uses the 1-based number, e.g. prefix w1 and level 3 give "w1-3".
    /// </summary>
    public string getLevelLabel(LevelNumber level) => $"{binding.prefix}-{level.value}";

    /// <summary>
    /// Left holds a single scene name when the level has no blocks; Right holds its blocks plus the
    /// world's shared data scene.
    /// </summary>
    public Either<string, BlockLevelData> getLevelLoadData(LevelNumber level) {
      // The cast turns the 1-based number into the 0-based id.
      var data = binding.level((LevelId) level);
      return data.blocks.Length == 0
        ? data.sceneName.left().r<BlockLevelData>()
        : new BlockLevelData(
          data.blocks.Select(b => new BlockLevelData.BlockLevel(b.scenePath, b.offset)).ToImmutableArray(),
          binding.worldDataScenePath, data.supportsEnemyBikers
        ).right().l<string>();
    }

    /// <summary>
    /// Built anew on each call over the same key, so every caller works on the same stored count.
    /// </summary>
    PrefVal<int> timesPlayed(LevelId level) => PrefVal.player.integer(levelKey(level, "started"), 0);
    PrefVal<int> timesWon(LevelId level) => PrefVal.player.integer(levelKey(level, "won"), 0);
    // In milliseconds.
    PrefVal<int> bestTimePref(LevelId level) => PrefVal.player.integer(levelKey(level, "best-time-ms"), 0);
    // Bits 0..3: finished, first achievement, second achievement, perfect run.
    PrefVal<int> starsPref(LevelId level) => PrefVal.player.integer(levelKey(level, "stars"), 0);

    /// <summary>
    /// E.g. bits 0b1011 give 3 stars.
    /// </summary>
    int stars(LevelId level) => countBits(starsPref(level).value);

    public void levelStarted(LevelNumber level) => timesPlayed(level).value++;

    // Zero when the level has never been won.
    public float bestTime(LevelId level) => bestTimePref(level).value / 1000f;

    /// <summary>
    /// Items follow bit order: finished, first achievement, second achievement, perfect run.
    /// </summary>
    public Tpl<bool, bool, bool, bool> getCompletedAchievements(LevelId level) {
      var bits = starsPref(level).value;
      return F.t((bits & 1) != 0, (bits & 2) != 0, (bits & 4) != 0, (bits & 8) != 0);
    }

    /// <summary>
    /// For TIME the cast truncates, e.g. a time of 30.9 meets a limit of 30; any type that is not
    /// TIME, STAR or BACKFLIPS is checked against front flips.
    /// </summary>
    bool achieved(WorldBinding.Achievment a, LevelCompletedData data, AdvancedCarLevelData advanced) {
      switch (a.type) {
        case WorldBinding.AchievementType.TIME: return (int) data.time <= a.value;
        case WorldBinding.AchievementType.STAR: return data.stars >= 1;
        case WorldBinding.AchievementType.BACKFLIPS: return advanced.backflips >= a.value;
        default: return advanced.frontflips >= a.value;
      }
    }

    // Records a played level; for an advanced car, which stars it earned now and before.
    public Option<AdvancedLevelResult> levelCompleted(LevelNumber level, LevelCompletedData data) {
      // A loss stores nothing; an advanced game gets all stars as NEVER_GOT with no record, any
      // other game gets None.
      if (!data.won) return data.advancedData.map(_ => new AdvancedLevelResult(
        AdvancedLevelResult.StarState.NEVER_GOT, AdvancedLevelResult.StarState.NEVER_GOT,
        AdvancedLevelResult.StarState.NEVER_GOT, AdvancedLevelResult.StarState.NEVER_GOT, false
      ));
      LevelId id = level;
      var won = timesWon(id);
      won.value++;
      // Hands the updated win count back through the caller's data.
      data.finishedTimes.value = (uint) won.value;
      // Stores the highest 1-based number won, e.g. winning level 3 with 2 stored makes 3, so
      // canPlayLevel then accepts LevelId 3; replaying an earlier level changes nothing.
      if (_levelsCompleted.value < level.value) _levelsCompleted.value = level.value;

      var best = bestTimePref(id);
      // Stored as whole milliseconds, e.g. 12.3456 s becomes 12346; a stored 0 means no time yet,
      // so the first win is always a record.
      var millis = Mathf.RoundToInt(data.time * 1000);
      var newRecord = best.value <= 0 || millis < best.value;
      if (newRecord) best.value = millis;

      var before = starsPref(id).value;
      // Bit 0 is set on every win; the loop below runs only when advanced data is present, so only
      // advanced games earn bits 1 to 3.
      var now = 1;
      foreach (var advanced in data.advancedData) {
        var achievements = binding.getAchievements(id);
        if (achieved(achievements.achievement1, data, advanced)) now |= 2;
        if (achieved(achievements.achievement2, data, advanced)) now |= 4;
        if (advanced.perfectRun) now |= 8;
      }
      // OR keeps stars from earlier runs, so a star once earned is never lost.
      starsPref(id).value = before | now;
      // Adds only newly earned bits, e.g. before 0b0011 and now 0b0101 store 0b0111 and add 3 - 2
      // = 1.
      _totalStars.value += stars(id) - countBits(before);

      // Each star's state comes from whether its bit was set before and whether this run set it.
      AdvancedLevelResult.StarState state(int bit) =>
        AdvancedLevelResult.calcStarState((before & bit) != 0, (now & bit) != 0);
      return data.advancedData.map(_ => new AdvancedLevelResult(state(1), state(2), state(4), state(8), newRecord));
    }

    /// <summary>
    /// Counts set bits by testing the lowest bit and shifting right until none remain.
    /// </summary>
    static int countBits(int bits) {
      var count = 0;
      for (; bits != 0; bits >>= 1) count += bits & 1;
      return count;
    }

    public override string ToString() => $"WorldModel({name})";
  }

  // Every world the game has, by id.
  public class WorldsModel {
    public static readonly WorldsModel instance = new WorldsModel();
    readonly List<WorldModel> worlds = new List<WorldModel>();

    /// <summary>
    /// The id is the index returned by add.
    /// </summary>
    public WorldModel this[int id] => worlds[id];
    public int add(WorldModel world) {
      worlds.Add(world);
      return worlds.Count - 1;
    }
  }
}
