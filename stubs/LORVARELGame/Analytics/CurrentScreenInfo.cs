// Stand-in for the maker's game framework (com.beltelor.LORVARELGame.Analytics): the open screen's name for analytics.
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Analytics {
  public class CurrentScreenInfo {
    public readonly string name;
    public readonly Option<string> additionalData;

    public CurrentScreenInfo(string name, Option<string> additionalData) {
      this.name = name;
      this.additionalData = additionalData;
    }

    public override string ToString() => $"CurrentScreenInfo({name}, {additionalData})";
  }
}
