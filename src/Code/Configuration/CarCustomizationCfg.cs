/*
 * Defines two value types for car customization settings: one wraps a boolean flag, and the other
 * pairs that wrapper with an unsigned coin price. Both compare field by field, so Equals, == and
 * != agree. Their hash codes use the same fold, which multiplies by 397 and XORs each field in
 * declaration order.
 */
using System;
using com.beltelor.LORVARELLib.Logger;
using JetBrains.Annotations;

namespace Assets.Code.Configuration {
  public struct PartUnlocksForAllCarsCfg : IEquatable<PartUnlocksForAllCarsCfg> {
    public readonly bool value;

    public PartUnlocksForAllCarsCfg(bool value) {
      this.value = value;
    }

    public override string ToString() => "PartUnlocksForAllCarsCfg(value: " + value + ")";

    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        // Because the seed is zero, the fold reduces to the bool's own hash: 1 for true and 0 for
        // false.
        hashCode = (hashCode * 397) ^ value.GetHashCode();
        return hashCode;
      }
    }

    public bool Equals(PartUnlocksForAllCarsCfg other) {
      return value.Equals(other.value);
    }

    public override bool Equals(object obj) {
      // Null and boxes of any other type give false; a boxed PartUnlocksForAllCarsCfg is unboxed
      // and compared by value.
      if (ReferenceEquals(null, obj)) return false;
      return obj is PartUnlocksForAllCarsCfg && Equals((PartUnlocksForAllCarsCfg) obj);
    }

    public static bool operator ==(PartUnlocksForAllCarsCfg left, PartUnlocksForAllCarsCfg right) {
      return left.Equals(right);
    }

    public static bool operator !=(PartUnlocksForAllCarsCfg left, PartUnlocksForAllCarsCfg right) {
      return !left.Equals(right);
    }
  }

  public struct CarCustomizationCfg : IEquatable<CarCustomizationCfg> {
    public readonly PartUnlocksForAllCarsCfg partUnlocksForAllCarsCfg;
    public readonly uint baseCoinPrice;

    public CarCustomizationCfg(PartUnlocksForAllCarsCfg partUnlocksForAllCarsCfg, uint baseCoinPrice) {
      this.partUnlocksForAllCarsCfg = partUnlocksForAllCarsCfg;
      this.baseCoinPrice = baseCoinPrice;
    }

    public override string ToString() {
      return "CarCustomizationCfg(partUnlocksForAllCarsCfg: " + partUnlocksForAllCarsCfg + ", baseCoinPrice: " + baseCoinPrice + ")";
    }

    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        hashCode = (hashCode * 397) ^ partUnlocksForAllCarsCfg.GetHashCode();
        // The unchecked cast wraps prices above int.MaxValue to negatives, so 4294967295 becomes
        // -1. Worked example: flag true and price 10 give 1*397 ^ 10 = 391.
        hashCode = (hashCode * 397) ^ (int) baseCoinPrice;
        return hashCode;
      }
    }

    public bool Equals(CarCustomizationCfg other) {
      return partUnlocksForAllCarsCfg.Equals(other.partUnlocksForAllCarsCfg) && baseCoinPrice == other.baseCoinPrice;
    }

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      return obj is CarCustomizationCfg && Equals((CarCustomizationCfg) obj);
    }

    public static bool operator ==(CarCustomizationCfg left, CarCustomizationCfg right) {
      return left.Equals(right);
    }

    public static bool operator !=(CarCustomizationCfg left, CarCustomizationCfg right) {
      return !left.Equals(right);
    }
  }
}
