// Stand-in for the maker's library (com.beltelor.LORVARELLib.macros): assertions on serialized fields.
using System;

namespace com.beltelor.LORVARELLib.macros {
  public static class MacroExts {
    // The value, which must be set (not null, nor a destroyed engine object).
    public static A assertIsSet<A>(this A a, string name) where A : class =>
      a == null || a is UnityEngine.Object o && !o ? throw new InvalidOperationException($"{name} is not set!") : a;
  }
}
