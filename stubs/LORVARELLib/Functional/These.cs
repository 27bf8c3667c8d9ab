// Stand-in for the maker's library (com.beltelor.LORVARELLib.Functional): These, this value, or this and that value.
namespace com.beltelor.LORVARELLib.Functional {
  public readonly struct These<A, B> {
    readonly A _this;
    readonly B _that;
    readonly bool hasThat;

    These(A a, B b, bool hasThat) { _this = a; _that = b; this.hasThat = hasThat; }
    public static These<A, B> a(A a) => new These<A, B>(a, default, false);
    public static These<A, B> both(A a, B b) => new These<A, B>(a, b, true);

    public Option<A> thisValue => new Option<A>(_this);
    public Option<B> thatValue => hasThat ? new Option<B>(_that) : Option<B>.None;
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
