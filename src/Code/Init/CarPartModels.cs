/*
 * Groups wheel, accessory and body part models into three immutable lists and gives the group
 * value-based equality and hashing. createSharedModels builds the wheel and accessory lists by
 * expanding each matching binding into all of its color models with no fixed color, and leaves
 * body parts empty. The + operators merge two groups category by category and drop duplicates.
 * all() flattens the three lists into one sequence of base-typed models in wheel, accessory, body
 * order.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Init {
  public class CarPartModels : IEquatable<CarPartModels> {
    public readonly ImmutableList<CarPartModel<WheelPartBinding>> wheelPartModels;
    public readonly ImmutableList<CarPartModel<AccessoryPartBinding>> accessoryPartModels;
    public readonly ImmutableList<CarPartModel<BodyPartBinding>> bodyPartModels;

    /// <summary>
    /// Bindings are picked by runtime type, so any binding that is neither a wheel nor an accessory
    /// binding contributes nothing, and the shared group never holds body parts.
    /// </summary>
    public static CarPartModels createSharedModels(
      ImmutableArray<CarPartBinding> carPartBindings, PartUnlocksForAllCarsCfg partUnlocksForAllCars
    ) {
      var wheelPartModels =
          carPartBindings.OfType<WheelPartBinding>().SelectMany(b =>
            CarPartModel<WheelPartBinding>.createAllColorModels(b, F.none<ColorData>(), partUnlocksForAllCars)
          ).ToImmutableList();

      var accessoryPartModels =
          carPartBindings.OfType<AccessoryPartBinding>().SelectMany(b =>
            CarPartModel<AccessoryPartBinding>.createAllColorModels(b, F.none<ColorData>(), partUnlocksForAllCars)
          ).ToImmutableList();

      return new CarPartModels(wheelPartModels, accessoryPartModels, ImmutableList<CarPartModel<BodyPartBinding>>.Empty);
    }

    /// <summary>
    /// Each category keeps self's order first, and Distinct then drops later duplicates by the
    /// models' default equality, so merging [a, b] with [b, c] gives [a, b, c].
    /// </summary>
    public static CarPartModels operator +(CarPartModels self, CarPartModels other) =>
      new CarPartModels(
        self.wheelPartModels.Concat(other.wheelPartModels).Distinct().ToImmutableList(),
        self.accessoryPartModels.Concat(other.accessoryPartModels).Distinct().ToImmutableList(),
        self.bodyPartModels.Concat(other.bodyPartModels).Distinct().ToImmutableList()
      );

    /// <summary>
    /// An empty option returns self unchanged; the value is only read after isSome confirms it is
    /// there.
    /// </summary>
    public static CarPartModels operator +(CarPartModels self, Option<CarPartModels> other) =>
      other.isSome ? (self + other.__unsafeGetValue) : self;

    /// <summary>
    /// The sequence is built lazily over the current lists and is not materialized.
    /// </summary>
    public IEnumerable<CarPartModel> all() =>
      wheelPartModels.upcast<CarPartModel<WheelPartBinding>, CarPartModel>().Concat(
        accessoryPartModels.upcast<CarPartModel<AccessoryPartBinding>, CarPartModel>()
      ).Concat(
        bodyPartModels.upcast<CarPartModel<BodyPartBinding>, CarPartModel>()
      );

    public CarPartModels(ImmutableList<CarPartModel<WheelPartBinding>> wheelPartModels, ImmutableList<CarPartModel<AccessoryPartBinding>> accessoryPartModels, ImmutableList<CarPartModel<BodyPartBinding>> bodyPartModels) {
      this.wheelPartModels = wheelPartModels;
      this.accessoryPartModels = accessoryPartModels;
      this.bodyPartModels = bodyPartModels;
    }

    public override string ToString() => $"CarPartModels(wheelPartModels: {wheelPartModels}, accessoryPartModels: {accessoryPartModels}, bodyPartModels: {bodyPartModels})";

    /// <summary>
    /// Folds the three per-list sequence hashes in field order, so two groups with equal contents
    /// hash alike even when they hold different list instances; a null list counts as 0.
    /// </summary>
    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        hashCode = (hashCode * 397) ^ (wheelPartModels == null ? 0 : seqHash(wheelPartModels));
        hashCode = (hashCode * 397) ^ (accessoryPartModels == null ? 0 : seqHash(accessoryPartModels));
        hashCode = (hashCode * 397) ^ (bodyPartModels == null ? 0 : seqHash(bodyPartModels));
        return hashCode;
      }
    }

    /// <summary>
    /// Order-sensitive fold h * 31 + x, so [a, b] and [b, a] usually hash differently, matching the
    /// ordered comparison in Equals; an empty list hashes to 0 and overflow wraps.
    /// </summary>
    static int seqHash<A>(ImmutableList<A> list) {
      unchecked {
        var h = 0;
        foreach (var a in list) h = h * 31 + EqualityComparer<A>.Default.GetHashCode(a);
        return h;
      }
    }

    /// <summary>
    /// Lists are compared element by element in order, so the same models in a different order are
    /// not equal.
    /// </summary>
    public bool Equals(CarPartModels other) =>
      wheelPartModels.SequenceEqual(other.wheelPartModels) &&
      accessoryPartModels.SequenceEqual(other.accessoryPartModels) &&
      bodyPartModels.SequenceEqual(other.bodyPartModels);

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is CarPartModels && Equals((CarPartModels) obj);
    }

    /// <summary>
    /// object.Equals settles nulls before calling the override, so two null groups compare equal
    /// and a null against a non-null compares unequal.
    /// </summary>
    public static bool operator ==(CarPartModels left, CarPartModels right) => object.Equals(left, right);

    public static bool operator !=(CarPartModels left, CarPartModels right) => !object.Equals(left, right);
  }
}
