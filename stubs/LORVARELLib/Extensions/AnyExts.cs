// Stand-in for the maker's library (com.beltelor.LORVARELLib.Extensions): extension methods on any value, strings and numbers.
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class AnyExts {
    // Marks a value that is made only for what making it does.
    public static void forSideEffects<A>(this A a) { }
    public static CastBuilder<A> cast<A>(this A a) => new CastBuilder<A>(a);
    public static B upcast<A, B>(this A a) where A : B => a;
    public static Option<A> opt<A>(this A a) where A : class => F.opt(a);
  }

  public readonly struct CastBuilder<A> {
    readonly A a;
    public CastBuilder(A a) { this.a = a; }
    public B to<B>() => a is B b ? b : throw new InvalidCastException($"Can't cast {a} ({a?.GetType()}) to {typeof(B)}");
  }

  public static class BoolExts {
    public static Option<A> opt<A>(this bool b, A a) => b ? new Option<A>(a) : Option<A>.None;
    public static Option<A> opt<A>(this bool b, Func<A> f) => b ? new Option<A>(f()) : Option<A>.None;
  }

  public static class StringExts {
    public static bool isNullOrEmpty(this string s) => string.IsNullOrEmpty(s);
    public static bool isTrimmable(this string s) => s != null && s.Trim().Length != s.Length;
    public static Option<string> nonEmptyOpt(this string s) => string.IsNullOrEmpty(s) ? Option<string>.None : new Option<string>(s);
    public static string ensureDoesNotEndWith(this string s, string suffix) => s.EndsWith(suffix) ? s.Substring(0, s.Length - suffix.Length) : s;
    public static string format(this string s, params object[] args) => string.Format(s, args);
    public static string f(this string s, params object[] args) => string.Format(s, args);
    public static bool StartsWithFast(this string s, string prefix) => s.StartsWith(prefix, StringComparison.Ordinal);
    // s, followed by the separator and other when other is not empty.
    public static string joinOpt(this string s, string other, string separator) => string.IsNullOrEmpty(other) ? s : s + separator + other;
  }

  public static class NumExts {
    public static int toIntClamped(this uint u) => u > int.MaxValue ? int.MaxValue : (int) u;
    public static uint toUIntClamped(this int i) => i < 0 ? 0u : (uint) i;
    public static long toLong(this int i) => i;
    public static B mapVal<A, B>(this A a, Func<A, B> f) => f(a);
    // from, from + 1, ... up to but not including to.
    public static IEnumerable<int> until(this int from, int to) {
      for (var i = from; i < to; i++) yield return i;
    }
  }
}
