// Stand-in for the maker's library (com.beltelor.LORVARELLib.Functional): OneOf, exactly one of three values.
using System;

namespace com.beltelor.LORVARELLib.Functional {
  public readonly struct OneOf<A, B, C> {
    readonly A _a;
    readonly B _b;
    readonly C _c;
    public readonly byte which; // 0 a, 1 b, 2 c

    public OneOf(A a) { _a = a; _b = default; _c = default; which = 0; }
    public OneOf(B b) { _a = default; _b = b; _c = default; which = 1; }
    public OneOf(C c) { _a = default; _b = default; _c = c; which = 2; }

    public static implicit operator OneOf<A, B, C>(A a) => new OneOf<A, B, C>(a);
    public static implicit operator OneOf<A, B, C>(B b) => new OneOf<A, B, C>(b);
    public static implicit operator OneOf<A, B, C>(C c) => new OneOf<A, B, C>(c);

    public bool isA => which == 0;
    public bool isB => which == 1;
    public bool isC => which == 2;
    public Option<A> aValue => isA ? new Option<A>(_a) : Option<A>.None;
    public Option<B> bValue => isB ? new Option<B>(_b) : Option<B>.None;
    public Option<C> cValue => isC ? new Option<C>(_c) : Option<C>.None;

    public R fold<R>(Func<A, R> onA, Func<B, R> onB, Func<C, R> onC) =>
      which == 0 ? onA(_a) : which == 1 ? onB(_b) : onC(_c);
    public void voidFold(Action<A> onA, Action<B> onB, Action<C> onC) {
      if (which == 0) onA(_a); else if (which == 1) onB(_b); else onC(_c);
    }
    public override string ToString() => fold(a => $"A({a})", b => $"B({b})", c => $"C({c})");
  }
}
