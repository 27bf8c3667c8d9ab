// Stand-in for the maker's library (com.beltelor.LORVARELLib.Data): Duration, a length of time in milliseconds.
using System;
using com.beltelor.LORVARELLib.Data.typeclasses;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Data {
  [Serializable] public struct Duration : IEquatable<Duration>, IComparable<Duration> {
    public static readonly Duration zero = new Duration(0);
    [SerializeField] int _millis;

    public Duration(int millis) { _millis = millis; }
    public Duration(TimeSpan ts) : this((int) ts.TotalMilliseconds) { }

    public int millis => _millis;
    public float seconds => _millis / 1000f;
    public TimeSpan toTimeSpan => TimeSpan.FromMilliseconds(_millis);

    public static Duration fromSeconds(float s) => new Duration((int) Math.Round(s * 1000));
    public static Duration fromMinutes(float m) => fromSeconds(m * 60);

    public static Duration operator +(Duration a, Duration b) => new Duration(a._millis + b._millis);
    public static Duration operator -(Duration a, Duration b) => new Duration(a._millis - b._millis);
    public static Duration operator *(Duration a, float f) => new Duration((int) (a._millis * f));
    public static Duration operator /(Duration a, float f) => new Duration((int) (a._millis / f));
    public static bool operator <(Duration a, Duration b) => a._millis < b._millis;
    public static bool operator >(Duration a, Duration b) => a._millis > b._millis;
    public static bool operator <=(Duration a, Duration b) => a._millis <= b._millis;
    public static bool operator >=(Duration a, Duration b) => a._millis >= b._millis;
    public static bool operator ==(Duration a, Duration b) => a._millis == b._millis;
    public static bool operator !=(Duration a, Duration b) => a._millis != b._millis;

    public bool Equals(Duration o) => _millis == o._millis;
    public override bool Equals(object o) => o is Duration d && Equals(d);
    public override int GetHashCode() => _millis;
    public int CompareTo(Duration o) => _millis.CompareTo(o._millis);
    public override string ToString() => $"{seconds}s";

    public static readonly Numeric<Duration> numeric = new DurationNumeric();
    public static readonly Comparable<Duration> comparable = numeric;
    public static readonly ISerializedRW<Duration> serializedRW =
      SerializedRW.integer.map(ms => new Duration(ms).some(), d => d.millis);

    sealed class DurationNumeric : Numeric<Duration> {
      public Duration add(Duration a, Duration b) => a + b;
      public Duration subtract(Duration a, Duration b) => a - b;
      public Duration mult(Duration a, Duration b) => new Duration(a._millis * b._millis);
      public Duration div(Duration a, Duration b) => new Duration(a._millis / b._millis);
      public Duration fromInt(int i) => new Duration(i);
      public bool eql(Duration a, Duration b) => a == b;
      public CompareResult compare(Duration a, Duration b) => a._millis.CompareTo(b._millis).asCmpRes();
    }
  }

  public static class DurationExts {
    public static Duration millis(this int ms) => new Duration(ms);
    public static Duration seconds(this int s) => new Duration(s * 1000);
    public static Duration seconds(this float s) => Duration.fromSeconds(s);
    public static Duration minutes(this int m) => new Duration(m * 60000);
    public static Duration hours(this int h) => new Duration(h * 3600000);
    public static Duration hour(this int h) => h.hours();
    public static Duration toDuration(this TimeSpan ts) => new Duration(ts);
  }
}
