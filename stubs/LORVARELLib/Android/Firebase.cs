// Stand-in for the maker's library (com.beltelor.LORVARELLib.Android.Bindings.com.google.firebase.analytics): building Firebase event parameters.
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Android.Bindings.com.google.firebase.analytics {
  public static class FirebaseEvent {
    // How a string value is cut to Firebase's limits: to 64 characters, to the 100 a value may
    // have, or not at all.
    public enum Trim : byte { Trim64, ValueOnly, NO }

    public static Dictionary<string, OneOf<string, long, double>> createEmptyParams() =>
      new Dictionary<string, OneOf<string, long, double>>();

    public static OneOf<string, long, double> param(long l) => l;
    public static OneOf<string, long, double> param(double d) => d;

    public static OneOf<string, long, double> firebaseParam(this string s, Trim trim = Trim.ValueOnly) {
      var max = trim == Trim.Trim64 ? 64 : trim == Trim.ValueOnly ? 100 : int.MaxValue;
      return s != null && s.Length > max ? s.Substring(0, max) : s;
    }

    public static OneOf<string, long, double> firebaseParam(this long l) => l;
  }
}
