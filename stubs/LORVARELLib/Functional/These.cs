// Stand-in for the maker's library (com.beltelor.LORVARELLib.Functional): These, this value, that value, or both.
using System;

namespace com.beltelor.LORVARELLib.Functional {
  public readonly struct These<A, B> {
    readonly A _this;
    readonly B _that;
    readonly byte kind; // 0 this, 1 that, 2 both

    These(A a, B b, byte kind) { _this = a; _that = b; this.kind = kind; }
    public static These<A, B> a(A a) => new These<A, B>(a, default, 0);
    public static These<A, B> b(B b) => new These<A, B>(default, b, 1);
    public static These<A, B> both(A a, B b) => new These<A, B>(a, b, 2);

    public bool isThis => kind == 0;
    public bool isThat => kind == 1;
    public bool isBoth => kind == 2;
    public Option<A> thisValue => kind != 1 ? new Option<A>(_this) : Option<A>.None;
    public Option<B> thatValue => kind != 0 ? new Option<B>(_that) : Option<B>.None;

    public C fold<C>(Func<A, C> onThis, Func<B, C> onThat, Func<A, B, C> onBoth) =>
      kind == 0 ? onThis(_this) : kind == 1 ? onThat(_that) : onBoth(_this, _that);
    public void voidFold(Action<A> onThis, Action<B> onThat, Action<A, B> onBoth) {
      if (kind == 0) onThis(_this); else if (kind == 1) onThat(_that); else onBoth(_this, _that);
    }
  }

  public readonly struct TheseThisBuilder<A> {
    readonly A a;
    public TheseThisBuilder(A a) { this.a = a; }
    public These<A, B> t<B>() => These<A, B>.a(a);
  }

  public static class TheseBuilderExts {
    public static TheseThisBuilder<A> thiz<A>(this A a) => new TheseThisBuilder<A>(a);
  }
}
