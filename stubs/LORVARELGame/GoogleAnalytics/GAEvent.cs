// Stand-in for the maker's analytics event types (com.beltelor.GoogleAnalytics): the Google Analytics event shapes.
using System.Collections.Generic;

namespace com.beltelor.GoogleAnalytics {
  public class GAEvent {
    public readonly string category, action, label;

    public GAEvent(string category, string action, string label = null) {
      this.category = category;
      this.action = action;
      this.label = label;
    }

    public override string ToString() => $"GAEvent({category}, {action}, {label})";
  }

  public interface IConvertableToGAEvent { GAEvent toGA(); }
  public interface IConvertableToGAEvents { IEnumerable<GAEvent> toGA(); }
}
