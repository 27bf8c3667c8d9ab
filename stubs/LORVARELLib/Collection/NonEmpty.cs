// Stand-in for the maker's library (com.beltelor.LORVARELLib.Collection): NonEmpty, a collection known to hold at least one item.
using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Collection {
  public readonly struct NonEmpty<C> {
    public readonly C a;
    internal NonEmpty(C a) { this.a = a; }
    public static implicit operator C(NonEmpty<C> ne) => ne.a;
    public override string ToString() => $"NonEmpty({a})";
  }

  public static class NonEmpty {
    static Option<NonEmpty<C>> check<C, A>(C c) where C : IReadOnlyCollection<A> =>
      c != null && c.Count > 0 ? new Option<NonEmpty<C>>(new NonEmpty<C>(c)) : Option<NonEmpty<C>>.None;

    public static Option<NonEmpty<A[]>> toNonEmpty<A>(this A[] c) => check<A[], A>(c);
    public static Option<NonEmpty<ImmutableList<A>>> toNonEmpty<A>(this ImmutableList<A> c) => check<ImmutableList<A>, A>(c);
    public static Option<NonEmpty<ImmutableArray<A>>> toNonEmpty<A>(this ImmutableArray<A> c) =>
      !c.IsDefaultOrEmpty ? new Option<NonEmpty<ImmutableArray<A>>>(new NonEmpty<ImmutableArray<A>>(c)) : Option<NonEmpty<ImmutableArray<A>>>.None;
  }
}
