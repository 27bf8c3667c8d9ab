// Stand-in for the maker's library (com.beltelor.LORVARELLib.Functional): F, the helpers that build functional values.
using System;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Functional {
  public static class F {
    public static readonly Unit unit = Unit.instance;

    public static Option<A> some<A>(A a) => new Option<A>(a);
    public static Option<A> none<A>() => Option<A>.None;
    public static NoneBuilder none_() => default;
    public static Option<A> opt<A>(A a) => a == null || a is UnityEngine.Object o && !o ? Option<A>.None : new Option<A>(a);

    public static Either<A, B> left<A, B>(A a) => new Either<A, B>(a);
    public static Either<A, B> right<A, B>(B b) => new Either<A, B>(b);
    public static These<A, B> these<A, B>(A a, B b) => These<A, B>.both(a, b);
    public static These<A, B> thiz<A, B>(A a) => These<A, B>.a(a);

    public static Tpl<P1, P2> t<P1, P2>(P1 obj, P2 _2) => new Tpl<P1, P2>(obj, _2);
    public static Tpl<P1, P2, P3> t<P1, P2, P3>(P1 p1, P2 p2, P3 p3) => new Tpl<P1, P2, P3>(p1, p2, p3);
    public static Tpl<P1, P2, P3, P4> t<P1, P2, P3, P4>(P1 p1, P2 p2, P3 p3, P4 p4) => new Tpl<P1, P2, P3, P4>(p1, p2, p3, p4);

    public static LazyVal<A> lazy<A>(Fn<A> f) => new LazyValImpl<A>(() => f());
    public static LazyVal<A> loggedLazy<A>(string name, Func<A> f) => new LazyValImpl<A>(() => {
      Console.WriteLine($"[lazy] computing {name}");
      return f();
    });
    public static LazyValLifted<A> lazyLift<A>(A a) => new LazyValLifted<A>(a);

    public static A id<A>(A a) => a;
    public static bool and2(bool a, bool b) => a && b;
    public static bool or2(bool a, bool b) => a || b;
    public static float add2F(float a, float b) => a + b;
    public static A throws<A>(Exception e) => throw e;
    public static A[] emptyArray<A>() => Array.Empty<A>();
    public static List<A> list<A>(params A[] items) => new List<A>(items);
    public static Dictionary<K, V> dict<K, V>(params Tpl<K, V>[] pairs) {
      var d = new Dictionary<K, V>();
      foreach (var p in pairs) d.Add(p._1, p._2);
      return d;
    }
    public static readonly IDisposable emptyDisposable = new EmptyDisposable();
    sealed class EmptyDisposable : IDisposable { public void Dispose() { } }
  }

  // F.none_() and None._ turn into a None of whichever Option type they are given to.
  public readonly struct NoneBuilder { }

  public static class None {
    public static readonly NoneBuilder _ = default;
  }
}
