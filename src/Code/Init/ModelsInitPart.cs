/*
 * Builds the runtime models at startup: optional customization data holding the shared part
 * models, one skin model per distinct car across all worlds plus an optional promo car, and one
 * world model per world binding. It then wires unlock rules through reactive subscriptions held by
 * a tracker, derives a combined flag for whether anything was ever purchased, and registers debug
 * console actions. Each phase runs inside its own timing scope, with one iteration tick per car or
 * world created.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Models;
using Code;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;

namespace Assets.Code.Init {
  public class ModelsInitPart {
    public readonly ModelsInitPart.AllCars allCars;
    public readonly ImmutableArray<WorldModel> wModels;
    public readonly Option<CustomizationInitData> customizationInitData;
    public readonly GamePrefs gamePrefs = new GamePrefs();

    /// <summary>
    /// Combines each world's purchase state with the extra purchase source passed in.
    /// </summary>
    public readonly IRxVal<bool> somethingEverPurchased;

    /// <summary>
    /// Owns the subscriptions made in the constructor.
    /// </summary>
    readonly IDisposableTracker tracker = new DisposableTracker();

    public ModelsInitPart(
      DataForGameType gameData,
      Option<IAPStateProvider> iab, IRxVal<bool> additionalSomethingEverPurchased, LORVARELAnalytics analytics, ITiming timing,
      Option<GreedyGamePromotion.Init> ggPromotion,
      UnlockedFeatures unlockedFeatures,
      IImmediateConfig gameCfg
    ) {
      timing.openScope("car models");

      var carModels = gameData.customizationData.map(_ => _.customizationPrefabs.carParts.strict);
      var config = F.opt(gameCfg as FKRsGameConfig);
      // Customization data exists only when both the game data carries customization prefabs and
      // the config yields a car customization section; zip gives none if either side is missing.
      customizationInitData = carModels.zip(
        config.flatMap(_ => _.carCustomization),
        (carPartBindings, cfg) =>
          new CustomizationInitData(
            cfg, CarPartModels.createSharedModels(carPartBindings, cfg.partUnlocksForAllCarsCfg)
          )
      );

      // The same factory is passed on to world creation, so cars and worlds build skin models the
      // same way.
      var carSkinModelFactory = CarsSkinModel.createFactory(customizationInitData, unlockedFeatures.unlockedAllWorldsAndCars);
      var promoCar = ggPromotion.map(_ => _.promoCar);
      // Cars from every world are gathered, then the promo car is appended if present; Distinct
      // keeps one entry for a car shared by several worlds or repeated by the promo.
      allCars = new AllCars(
        gameData.worlds
                .SelectMany(w => w.cars.a)
                .Concat(promoCar)
                .Distinct()
                .Select(c => {
                  timing.scopeIteration();
                  return carSkinModelFactory(c);
                })
                .ToImmutableArray()
      );
      timing.closeScope();

      timing.openScope("world models");
      wModels = createWorldModels(iab, gameData.worlds, analytics, timing, carSkinModelFactory);
      timing.closeScope();

      // The step below indexes world 0, so at least one world binding is required; an empty world
      // list throws there.
      timing.openScope("rest");
      // first world is always unlocked
      wModels[0].unlockTemporary();
      // Only a true value acts, giving every world a temporary unlock; a false value changes
      // nothing and does not re-lock anything.
      unlockedFeatures.unlockedAllWorlds.subscribe(tracker, unlocked => {
        if (unlocked) {
          foreach (var wModel in wModels) wModel.unlockTemporary();
        }
      });

      if (unlockedFeatures.unlockNextWorldAfterCompletingAllLevels) {
        // Pairs each world with its successor, so N worlds give N - 1 pairs and the last world
        // unlocks nothing; with three worlds, finishing all levels of world 1 permanently unlocks
        // world 2.
        foreach (var (current, next) in wModels.zip(wModels.Skip(1))) {
          current.levelsCompleted.subscribe(tracker, levelsCompleted => {
            if (levelsCompleted >= current.binding.numberOfLevels) next.unlockPermanently();
          });
        }
      }
      somethingEverPurchased =
        wModels
          .Select(w => w.purchaseInfoOpt.fold(
              RxVal.cached(false),
              _ => _.isPurchasedBool()
          ))
          .Concat(additionalSomethingEverPurchased)
          .anyOf(initialValue: true);

      // The group is registered on every console show, and each action acts on the models built in
      // this constructor.
      DConsole.instance.onShow += dc => {
        var group = dc.registrarFor("Unlock stuff");
        group.register("Unlock all levels", () => {
          // Setting the count to the level total also fires the next-world unlock subscriptions
          // above when that feature is enabled.
          foreach (var w in wModels) w.levelsCompleted.value = w.binding.numberOfLevels;
        });
        group.register("Unlock all worlds", () => {
          foreach (var w in wModels) w.unlockPermanently();
        });
        group.register("Unlock all cars", () => {
          foreach (var c in allCars.models) c.unlockPermanently();
        });
        group.register("Unlock shared parts", () => {
          // When customization data is none the option turns into an empty sequence, so this
          // action does nothing.
          foreach (var part in customizationInitData.map((CustomizationInitData data) => data.sharedCarPartModels.all()).asEnum().flatten())
            part.unlockPermanentlyForAllCars();
        });
      };
      timing.closeScope();
    }

    /// <summary>
    /// Worlds are built in binding order, so wModels indices follow world order, which the
    /// first-world unlock and the successor chain depend on.
    /// </summary>
    static ImmutableArray<WorldModel> createWorldModels(
      Option<IAPStateProvider> iab, IEnumerable<WorldBinding> bindings,
      LORVARELAnalytics analytics, ITiming timing, CarsSkinModel.Factory createModel
    ) => bindings.Select(w => { timing.scopeIteration(); return new WorldModel(iab, w, analytics, createModel); }).ToImmutableArray();

    public struct AllCars {
      public readonly ImmutableArray<CarsSkinModel> models;

      public AllCars(ImmutableArray<CarsSkinModel> models) {
        this.models = models;
      }
    }

    /// <summary>
    /// Value equality over the config and the shared part models together.
    /// </summary>
    public struct CustomizationInitData : IEquatable<CustomizationInitData> {
      public readonly CarCustomizationCfg cfg;
      public readonly CarPartModels sharedCarPartModels;

      public CustomizationInitData(CarCustomizationCfg cfg, CarPartModels sharedCarPartModels) {
        this.cfg = cfg;
        this.sharedCarPartModels = sharedCarPartModels;
      }

      public override string ToString() => $"CustomizationInitData(cfg: {cfg}, sharedCarPartModels: {sharedCarPartModels})";

      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          hashCode = (hashCode * 397) ^ cfg.GetHashCode();
          // A null shared part group hashes to 0.
          hashCode = (hashCode * 397) ^ (sharedCarPartModels == null ? 0 : sharedCarPartModels.GetHashCode());
          return hashCode;
        }
      }

      public bool Equals(CustomizationInitData other) =>
        cfg.Equals(other.cfg) &&
        sharedCarPartModels.Equals(other.sharedCarPartModels);

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is CustomizationInitData && Equals((CustomizationInitData) obj);
      }

      /// <summary>
      /// Both operators defer to the struct's Equals, and since this is a value type there is no
      /// null case to handle.
      /// </summary>
      public static bool operator ==(CustomizationInitData left, CustomizationInitData right) => left.Equals(right);

      public static bool operator !=(CustomizationInitData left, CustomizationInitData right) => !left.Equals(right);
    }
  }
}
