// Stand-in for the maker's game framework (com.beltelor.LORVARELGame.Analytics): the analytics event interfaces.
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Analytics {
  public interface INamedAnalyticsEvent { string eventName { get; } }

  public interface IFlurryEvent : INamedAnalyticsEvent { IDictionary<string, string> flurryParams(); }

  public interface IFirebaseEvent : INamedAnalyticsEvent {
    IDictionary<string, OneOf<string, long, double>> firebaseParams();
  }

  public interface ICrunchyEvent { CrunchyData crunchy { get; } }

  public class CrunchyData {
    public readonly string name;
    public readonly IDictionary<string, string> data;

    public CrunchyData(string name, IDictionary<string, string> data) {
      this.name = name;
      this.data = data;
    }
  }

  public static class FlurryEvent {
    public static IDictionary<string, string> createEmptyParams() => new Dictionary<string, string>();
  }
}
