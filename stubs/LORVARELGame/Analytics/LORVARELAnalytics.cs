// Stand-in for the maker's game framework (com.beltelor.LORVARELGame.Analytics): analytics that write each report to the log.
using System;
using System.Linq;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.Analytics {
  public interface LORVARELAnalytics { void report(object ev); }

  public class LogAnalytics : LORVARELAnalytics {
    readonly string name;
    public LogAnalytics(string name) { this.name = name; }

    public virtual void report(object ev) => UnityEngine.Debug.Log($"[{name}] {describe(ev)}");

    public static string describe(object ev) {
      var s = ev is INamedAnalyticsEvent n ? n.eventName : ev.GetType().Name;
      if (ev is IFlurryEvent f) s += " {" + string.Join(", ", f.flurryParams().Select(kv => $"{kv.Key}={kv.Value}")) + "}";
      else if (ev is IConvertableToGAEvent g) s += " " + g.toGA();
      else s += " " + ev;
      return s;
    }
  }

  public class LORVARELAnalyticsStackDevel : LogAnalytics {
    readonly Option<LORVARELAnalytics> extra;

    public LORVARELAnalyticsStackDevel(Option<LORVARELAnalytics> extra, ILog log) : base("analytics-devel") {
      this.extra = extra;
    }

    public override void report(object ev) {
      base.report(ev);
      foreach (var e in extra) e.report(ev);
    }
  }

  public class LORVARELAnalyticsSettings {
    public static readonly LORVARELAnalyticsSettings instance = new LORVARELAnalyticsSettings();
  }

  public static class LORVARELGameAnalytics {
    public static readonly IRxVal<int> segment = RxVal.cached(0);
    public static readonly Option<string> androidAdvertisingIdClientInfo = Option<string>.None;

    public static LORVARELAnalytics crunchy(
      Option<GeocodeResult> geocoding, Future<Option<string>> experimentName, Fn<CurrentScreenInfo> screen
    ) => new LogAnalytics("crunchy");

    public static LORVARELAnalytics stack(
      Option<GeocodeResult> geocoding, Future<Option<string>> experimentName,
      LORVARELAnalyticsSettings settings, ILog log, Fn<CurrentScreenInfo> screen
    ) => new LogAnalytics("analytics");
  }
}
