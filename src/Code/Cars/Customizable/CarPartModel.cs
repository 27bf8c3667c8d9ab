/*
 * Wraps a car part binding and its optional color in a model whose unlock state is kept in a
 * player preference, and derives the part's coin price from both. Models should come from
 * createAllColorModels or cached, which keep one shared instance per preference key so all callers
 * see the same lazily loaded reactive value. The stored value is an Either: either a set of car
 * identifiers the part was unlocked for one by one, or a bool that covers every car. isUsable and
 * isUsableRx treat default parts as always usable and otherwise read that preference.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using Assets.Code.Configuration;
using Assets.Code.Models;

namespace Assets.Code.Cars.Customizable {
  public class CarPartModel<Binding> : IEquatable<CarPartModel<Binding>>, CarPartModel where Binding : CarPartBinding {
    public Binding binding { get { return bindingWithColor.binding; } }
    public Option<ColorData> colorOpt => bindingWithColor.colorOpt;
    CarPartBinding CarPartModel.binding => binding;
    /// <summary>
    /// The base price is scaled by the part multiplier and by the color multiplier, or by 1 with no
    /// color; for example 100 * 1.5 * 2 gives 300.
    /// </summary>
    public float getCoinPrice(float baseCoinPrice) =>
      baseCoinPrice * binding.coinPriceMultiplier *
      colorOpt.fold(() => 1f, _ => _.coinPriceMultiplier);

    // Always non-empty seq.
    public static IEnumerable<CarPartModel<Binding>> createAllColorModels(
      Binding partData, Option<ColorData> defaultColor,
      PartUnlocksForAllCarsCfg partUnlockCfg
    ) {
      // The default color is appended only when the option holds one.
      var allColors = partData.allColors.Concat(defaultColor).ToImmutableList();
      // With no part colors and no default color, a single uncolored model is yielded instead,
      // which keeps the result non-empty.
      return allColors.Any()
        ? allColors.Select(color =>
          cached(new CarPartBindingWithColor<Binding>(partData, color.some()), partUnlockCfg)
        )
        : cached(new CarPartBindingWithColor<Binding>(partData, F.none<ColorData>()), partUnlockCfg).Yield();
    }

    /// <summary>
    /// Static, so there is one cache per Binding type, keyed by prefKey; entries are never removed
    /// here.
    /// </summary>
    static readonly Dictionary<string, CarPartModel<Binding>> cache = 
      new Dictionary<string, CarPartModel<Binding>>();

    public static CarPartModel<Binding> cached(
      CarPartBindingWithColor<Binding> binding, 
      PartUnlocksForAllCarsCfg partUnlockCfg
    ) {
      // Part guid "p1" with color guid "c2" gives the key "p1|c2"; without a color the key is just
      // "p1".
      var prefKey = $"{binding.binding.guid}{binding.colorOpt.fold("", color => $"|{color.guid}")}";
      return cache.getOrUpdate(prefKey, () =>
        new CarPartModel<Binding>(binding, partUnlockCfg, prefKey)
      );
    }
    
    /// <summary>
    /// Lazy so the preference is not read until first use; Left holds identifiers of individually
    /// unlocked cars, Right true means unlocked for all cars.
    /// </summary>
    readonly LazyVal<IRxRef<Either<ImmutableHashSet<string>, bool>>> unlockedData;
    public readonly string prefKey;
    public readonly CarPartBindingWithColor<Binding> bindingWithColor;

    /// <summary>
    /// This constructor takes a ready-made preference and does not go through the cache.
    /// </summary>
    public CarPartModel(
      LazyVal<IRxRef<Either<ImmutableHashSet<string>, bool>>> unlockedData,
      string prefKey,
      CarPartBindingWithColor<Binding> bindingWithColor
    ) {
      this.unlockedData = unlockedData;
      this.prefKey = prefKey;
      this.bindingWithColor = bindingWithColor;
    }

    CarPartModel(CarPartBindingWithColor<Binding> bindingWithColor, PartUnlocksForAllCarsCfg partUnlockCfg, string prefKey) {
      this.bindingWithColor = bindingWithColor;
      this.prefKey = prefKey;
      // Both defaults start locked, Right(false) or an empty set; partUnlockCfg only chooses which
      // of the two shapes is stored.
      unlockedData = 
        F.lazy(()=> 
          PrefVal.player.custom(
            prefKey,
            partUnlockCfg.value
              ? new Either<ImmutableHashSet<string>, bool>(false)
              : new Either<ImmutableHashSet<string>, bool>(ImmutableHashSet.Create<string>()),
            CarPartModel_.rw));
    }

    /// <summary>
    /// Default parts give a constant true; otherwise this car's unlock state is ORed with the
    /// global flag, so either source makes the result true.
    /// </summary>
    public IRxVal<bool> isUsableRx(
      CarsSkinModel car, IEnumerable<CarPartModel<Binding>> defaultParts,
      IRxVal<bool> everythingInGameIsUnlocked
    ) =>
      defaultParts.Contains(this) ? RxVal.cached(true)
        : unlockedData.strict.map(e => isUnlocked(car, e)).zip(everythingInGameIsUnlocked, F.or2);

    /// <summary>
    /// Replaces any per-car set with Right(true).
    /// </summary>
    public void unlockPermanentlyForAllCars() => 
      unlockedData.strict.value = new Either<ImmutableHashSet<string>, bool>(true);

    public void unlockPermanentlyFor(CarsSkinModel car) {
      // In set form the car is added; in bool form the value becomes true whatever it was, so a
      // Right(false) preference ends up unlocked for all cars.
      unlockedData.strict.value = 
        unlockedData.strict.value.map(set => set.Add(car.binding.uniqueIdentifier), _ => true);
    }

    bool isDefault(IEnumerable<CarPartModel<Binding>> defaultParts) => defaultParts.Contains(this);

    public bool isUsable(CarsSkinModel car, IEnumerable<CarPartModel<Binding>> defaultParts) =>
      isDefault(defaultParts) || isUnlocked(car, unlockedData.strict.value);

    /// <summary>
    /// The set form checks this car's unique identifier; the bool form answers the same for every
    /// car.
    /// </summary>
    static bool isUnlocked(
      CarsSkinModel car, Either<ImmutableHashSet<string>, bool> pref
    ) => pref.fold(set => set.Contains(car.binding.uniqueIdentifier), b => b);

    public bool Equals(CarPartModel<Binding> other) => unlockedData.Equals(other.unlockedData) && string.Equals(prefKey, other.prefKey) && bindingWithColor.Equals(other.bindingWithColor);

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is CarPartModel<Binding> && Equals((CarPartModel<Binding>) obj);
    }

    public override string ToString() => $"CarPartModel(unlockedData: {unlockedData}, prefKey: {prefKey}, bindingWithColor: {bindingWithColor})";

    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        hashCode = (hashCode * 397) ^ (unlockedData != null ? unlockedData.GetHashCode() : 0);
        hashCode = (hashCode * 397) ^ (prefKey != null ? prefKey.GetHashCode() : 0);
        hashCode = (hashCode * 397) ^ bindingWithColor.GetHashCode();
        return hashCode;
      }
    }

    /// <summary>
    /// Equals(left, right) here resolves to static object.Equals, which handles nulls before
    /// calling the override.
    /// </summary>
    public static bool operator ==(CarPartModel<Binding> left, CarPartModel<Binding> right) => Equals(left, right);

    public static bool operator !=(CarPartModel<Binding> left, CarPartModel<Binding> right) => !Equals(left, right);
  }
}
