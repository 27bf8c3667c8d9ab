// Stand-in for the maker's library (com.beltelor.LORVARELLib.Functional): OneOf, exactly one of three values.
using System;

namespace com.beltelor.LORVARELLib.Functional {
  public readonly struct OneOf<A, B, C> {
    readonly A _a;
    readonly B _b;
    readonly C _c;
    readonly byte which; // 0 a, 1 b, 2 c

    public OneOf(A a) { _a = a; _b = default; _c = default; which = 0; }
    public OneOf(B b) { _a = default; _b = b; _c = default; which = 1; }
    public OneOf(C c) { _a = default; _b = default; _c = c; which = 2; }

    public static implicit operator OneOf<A, B, C>(A a) => new OneOf<A, B, C>(a);
    public static implicit operator OneOf<A, B, C>(B b) => new OneOf<A, B, C>(b);
    public static implicit operator OneOf<A, B, C>(C c) => new OneOf<A, B, C>(c);

    public R fold<R>(Func<A, R> onA, Func<B, R> onB, Func<C, R> onC) =>
      which == 0 ? onA(_a) : which == 1 ? onB(_b) : onC(_c);
    public override string ToString() => fold(a => $"{a}", b => $"{b}", c => $"{c}");
  }
}
