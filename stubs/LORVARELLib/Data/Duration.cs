// Stand-in for the maker's library (com.beltelor.LORVARELLib.Data): Duration, a length of time in milliseconds.
using System;
using System.Text.RegularExpressions;
using com.beltelor.LORVARELLib.Data.typeclasses;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Data {
  [Serializable] public struct Duration : IEquatable<Duration> {
    public static readonly Duration zero = new Duration(0);
    [SerializeField] int _millis;

    public Duration(int millis) { _millis = millis; }
    public Duration(TimeSpan ts) : this((int) Math.Clamp(ts.TotalMilliseconds, int.MinValue, int.MaxValue)) { }

    public int millis => _millis;
    public float seconds => _millis / 1000f;
    public TimeSpan toTimeSpan => TimeSpan.FromMilliseconds(_millis);

    public static Duration fromSeconds(float s) => new Duration((int) Math.Round(s * 1000));
    public static Duration fromMinutes(float m) => fromSeconds(m * 60);

    public static Duration operator +(Duration a, Duration b) => new Duration(a._millis + b._millis);
    public static Duration operator -(Duration a, Duration b) => new Duration(a._millis - b._millis);
    public static DateTime operator +(DateTime d, Duration dur) => d.AddMilliseconds(dur._millis);
    public static bool operator <(Duration a, Duration b) => a._millis < b._millis;
    public static bool operator >(Duration a, Duration b) => a._millis > b._millis;
    public static bool operator <=(Duration a, Duration b) => a._millis <= b._millis;
    public static bool operator >=(Duration a, Duration b) => a._millis >= b._millis;
    public static bool operator ==(Duration a, Duration b) => a._millis == b._millis;
    public static bool operator !=(Duration a, Duration b) => a._millis != b._millis;

    public bool Equals(Duration o) => _millis == o._millis;
    public override bool Equals(object o) => o is Duration d && Equals(d);
    public override int GetHashCode() => _millis;
    public override string ToString() => $"{seconds}s";

    public static readonly Numeric<Duration> numeric = new DurationNumeric();
    public static readonly Comparable<Duration> comparable = numeric;
    public static readonly ISerializedRW<Duration> serializedRW =
      SerializedRW.integer.map(ms => new Duration(ms).some(), d => d.millis);

    // A config string of amounts with units, e.g. "500ms", "30s", "10m", "6h", "1d" or "1h30m".
    public static readonly global::com.beltelor.LORVARELLib.Configuration.Config.Parser<Duration> configParser =
      global::com.beltelor.LORVARELLib.Configuration.Config.stringParser.flatMap<Duration>((path, s) => parse(s));

    static Option<Duration> parse(string s) {
      var ms = matcher.Matches(s.Replace(" ", ""));
      if (ms.Count == 0 || string.Concat(ms) != s.Replace(" ", "")) return Option<Duration>.None;
      double total = 0;
      foreach (Match m in ms) {
        var n = double.Parse(m.Groups[1].Value, System.Globalization.CultureInfo.InvariantCulture);
        total += n * m.Groups[2].Value switch { "ms" => 1, "s" => 1000, "m" => 60000, "h" => 3600000, _ => 86400000 };
      }
      return new Duration((int) Math.Round(total)).some();
    }
    static readonly Regex matcher = new Regex(@"(\d+(?:\.\d+)?)(ms|s|m|h|d)");

    sealed class DurationNumeric : Numeric<Duration> {
      public Duration add(Duration a, Duration b) => a + b;
      public Duration subtract(Duration a, Duration b) => a - b;
      public CompareResult compare(Duration a, Duration b) => a._millis.CompareTo(b._millis).asCmpRes();
    }
  }

  public static class DurationExts {
    public static Duration millis(this int ms) => new Duration(ms);
    public static Duration milli(this int ms) => new Duration(ms);
    public static Duration seconds(this int s) => new Duration(s * 1000);
    public static Duration second(this int s) => s.seconds();
    public static Duration seconds(this float s) => Duration.fromSeconds(s);
    public static Duration minutes(this int m) => new Duration(m * 60000);
    public static Duration hours(this int h) => new Duration(h * 3600000);
    public static Duration hour(this int h) => h.hours();
    public static Duration toDuration(this TimeSpan ts) => new Duration(ts);
  }
}
