/*
 * Defines three small value types: a rate-us delay, a subscription countdown with a pitch text
 * variant flag, and two unsigned level-load counts. Each follows the same pattern. Readonly fields
 * are set by the constructor, == and != share a field-by-field Equals, and the hash is folded from
 * a zero seed by multiplying by 397 and XOR-ing each field in order.
 */
using System;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Data;
using JetBrains.Annotations;

namespace Assets.Code.Configuration {
  public struct RateUsData : IEquatable<RateUsData> {
    public readonly Duration delayTime;

    public RateUsData(Duration delayTime) {
      this.delayTime = delayTime;
    }

    public override string ToString() => "RateUsData(delayTime: " + delayTime + ")";

    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        // With a zero seed the fold is just delayTime's own hash, so equal delays hash alike
        // whenever Duration hashes consistently with its Equals.
        hashCode = (hashCode * 397) ^ delayTime.GetHashCode();
        return hashCode;
      }
    }

    public bool Equals(RateUsData other) {
      return delayTime.Equals(other.delayTime);
    }

    public override bool Equals(object obj) {
      // Null and boxes of other types give false; only a boxed RateUsData is unboxed and compared.
      if (ReferenceEquals(null, obj)) return false;
      return obj is RateUsData && Equals((RateUsData) obj);
    }

    public static bool operator ==(RateUsData left, RateUsData right) {
      return left.Equals(right);
    }

    public static bool operator !=(RateUsData left, RateUsData right) {
      return !left.Equals(right);
    }
  }

  public struct SubscriptionData : IEquatable<SubscriptionData> {
    public readonly Duration countdownTime;
    public readonly bool pitchTextVariantIsA;

    public SubscriptionData(Duration countdownTime, bool pitchTextVariantIsA) {
      this.countdownTime = countdownTime;
      this.pitchTextVariantIsA = pitchTextVariantIsA;
    }

    public override string ToString() => "SubscriptionData(countdownTime: " + countdownTime + ", pitchTextVariantIsA: " + pitchTextVariantIsA + ")";

    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        hashCode = (hashCode * 397) ^ countdownTime.GetHashCode();
        // Worked example: if countdownTime hashes to 5 and the flag is true, the result is (5*397)
        // ^ 1 = 1985 ^ 1 = 1984.
        hashCode = (hashCode * 397) ^ pitchTextVariantIsA.GetHashCode();
        return hashCode;
      }
    }

    public bool Equals(SubscriptionData other) {
      // Both fields must match, so a differing flag alone makes two values unequal even when the
      // countdown is the same.
      return countdownTime.Equals(other.countdownTime) && pitchTextVariantIsA.Equals(other.pitchTextVariantIsA);
    }

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      return obj is SubscriptionData && Equals((SubscriptionData) obj);
    }

    public static bool operator ==(SubscriptionData left, SubscriptionData right) {
      return left.Equals(right);
    }

    public static bool operator !=(SubscriptionData left, SubscriptionData right) {
      return !left.Equals(right);
    }
  }

  public struct InitGameSettings : IEquatable<InitGameSettings> {
    public readonly uint initLORVARELConfigAtNthLevelLoad;
    public readonly uint initLORVARELAdsAtNthLevelLoad;

    public InitGameSettings(uint initLORVARELConfigAtNthLevelLoad, uint initLORVARELAdsAtNthLevelLoad) {
      this.initLORVARELConfigAtNthLevelLoad = initLORVARELConfigAtNthLevelLoad;
      this.initLORVARELAdsAtNthLevelLoad = initLORVARELAdsAtNthLevelLoad;
    }

    public override string ToString() => "InitGameSettings(initLORVARELConfigAtNthLevelLoad: " + initLORVARELConfigAtNthLevelLoad + ", initLORVARELAdsAtNthLevelLoad: " + initLORVARELAdsAtNthLevelLoad + ")";

    public override int GetHashCode() {
      unchecked {
        var hashCode = 0;
        // Unchecked casts wrap counts above int.MaxValue to negative ints. This affects only the
        // hash, not Equals, which compares the uints directly.
        hashCode = (hashCode * 397) ^ (int) initLORVARELConfigAtNthLevelLoad;
        hashCode = (hashCode * 397) ^ (int) initLORVARELAdsAtNthLevelLoad;
        return hashCode;
      }
    }

    /// <summary>
    /// Compares both counts exactly. Swapping the two values gives a different struct and a
    /// different hash: (3,5) hashes to 1191 ^ 5 = 1186, while (5,3) gives 1985 ^ 3 = 1986.
    /// </summary>
    public bool Equals(InitGameSettings other) {
      return initLORVARELConfigAtNthLevelLoad == other.initLORVARELConfigAtNthLevelLoad && initLORVARELAdsAtNthLevelLoad == other.initLORVARELAdsAtNthLevelLoad;
    }

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      return obj is InitGameSettings && Equals((InitGameSettings) obj);
    }

    public static bool operator ==(InitGameSettings left, InitGameSettings right) {
      return left.Equals(right);
    }

    public static bool operator !=(InitGameSettings left, InitGameSettings right) {
      return !left.Equals(right);
    }
  }
}
