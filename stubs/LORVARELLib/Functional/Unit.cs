// Stand-in for the maker's library (com.beltelor.LORVARELLib.Functional): Unit, the one value of "nothing to say".
namespace com.beltelor.LORVARELLib.Functional {
  public readonly struct Unit {
    public static readonly Unit instance = default;
    public override string ToString() => "()";
  }
}
