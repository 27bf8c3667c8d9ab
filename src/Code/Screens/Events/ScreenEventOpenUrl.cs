/*
 * A click event that carries a URL and a call source, with equality by value so that two events
 * carrying the same pair compare equal.
 */
using System;

namespace Assets.Code.Screens.Events {
  public class ScreenEventOpenUrl : ScreenEventSimpleButtonClicked, IEquatable<ScreenEventOpenUrl> {
    public readonly string url, callSource;

    public ScreenEventOpenUrl(string url, string callSource) { this.url = url; this.callSource = callSource; }
    public override string ToString() { return string.Format("ScreenEventOpenUrl(url: {0}, callSource: {1})", url, callSource); }
  
    /// <summary>
    /// Each field is mixed in by multiplying by 397 and XOR-ing, with a null field counting as 0.
    /// unchecked lets the multiply wrap instead of throwing.
    /// </summary>
    public override int GetHashCode() {
      unchecked {
        var result = 0;
        result = (result*397) ^ (url == null ? 0 : url.GetHashCode());
        result = (result*397) ^ (callSource == null ? 0 : callSource.GetHashCode());
        return result;
      }
    }

    public bool Equals(ScreenEventOpenUrl other) {
      return string.Equals(url, other.url) && string.Equals(callSource, other.callSource);
    }

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is ScreenEventOpenUrl && Equals((ScreenEventOpenUrl) obj);
    }

    /// <summary>
    /// object.Equals handles null on either side before calling the override, so two nulls compare
    /// equal.
    /// </summary>
    public static bool operator ==(ScreenEventOpenUrl left, ScreenEventOpenUrl right) { return Equals(left, right); }
    public static bool operator !=(ScreenEventOpenUrl left, ScreenEventOpenUrl right) { return !Equals(left, right); }
  }
}
