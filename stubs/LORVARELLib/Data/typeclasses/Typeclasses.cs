// Stand-in for the maker's library (com.beltelor.LORVARELLib.Data.typeclasses): Str, Comparable and Numeric.
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Data.typeclasses {
  public interface Str<in A> { string s(A a); }

  public static class Str {
    sealed class Lambda<A> : Str<A> {
      readonly Func<A, string> f;
      public Lambda(Func<A, string> f) { this.f = f; }
      public string s(A a) => f(a);
    }
    public static Str<A> a<A>(Func<A, string> f) => new Lambda<A>(f);
    public static string s<A>(A a) => a == null ? "null" : a.ToString();
    public static string s<A>(A a, Str<A> str) => str.s(a);
  }

  public static class StrExts {
    public static string s<A>(this A a) => Str.s(a);
  }

  public enum CompareResult : sbyte { LT = -1, EQ = 0, GT = 1 }

  public static class CompareResultExts {
    public static CompareResult asCmpRes(this int i) => i < 0 ? CompareResult.LT : i > 0 ? CompareResult.GT : CompareResult.EQ;
  }

  public interface Comparable<in A> { CompareResult compare(A a1, A a2); }
  public interface Numeric<A> : Comparable<A> {
    A add(A a1, A a2);
    A subtract(A a1, A a2);
  }

  public static class Comparable {
    sealed class Default<A> : Comparable<A> {
      public CompareResult compare(A a1, A a2) => Comparer<A>.Default.Compare(a1, a2).asCmpRes();
    }
    public static readonly Comparable<float> float_ = new Default<float>();

    public static A max<A>(this A a1, A a2, Comparable<A> cmp) => cmp.compare(a1, a2) == CompareResult.LT ? a2 : a1;

    public static Option<A> minBy<A, B>(this IEnumerable<A> xs, Comparable<B> cmp, Func<A, B> f) {
      var res = Option<A>.None;
      var bestB = default(B);
      foreach (var x in xs) {
        var b = f(x);
        if (res.isNone || cmp.compare(b, bestB) == CompareResult.LT) { res = new Option<A>(x); bestB = b; }
      }
      return res;
    }
  }
}
