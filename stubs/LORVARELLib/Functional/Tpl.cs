// Stand-in for the maker's library (com.beltelor.LORVARELLib.Functional): tuples with _1, _2...
using System;

namespace com.beltelor.LORVARELLib.Functional {
  public sealed record Tpl<P1, P2>(P1 _1, P2 _2) {
    // Unpacks the tuple into f's arguments.
    public R ua<R>(Func<P1, P2, R> f) => f(_1, _2);
    public void ua(Action<P1, P2> f) => f(_1, _2);
    public override string ToString() => $"({_1}, {_2})";
  }
  public sealed record Tpl<P1, P2, P3>(P1 _1, P2 _2, P3 _3) {
    public override string ToString() => $"({_1}, {_2}, {_3})";
  }
  public sealed record Tpl<P1, P2, P3, P4>(P1 _1, P2 _2, P3 _3, P4 _4) {
    public override string ToString() => $"({_1}, {_2}, {_3}, {_4})";
  }

  public static class Tpl {
    public static Tpl<P1, P2> a<P1, P2>(P1 p1, P2 p2) => new Tpl<P1, P2>(p1, p2);
  }
}
