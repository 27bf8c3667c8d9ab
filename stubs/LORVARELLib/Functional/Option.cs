// Stand-in for the maker's library (com.beltelor.LORVARELLib.Functional): Option, a value that may be absent.
using System;
using System.Collections;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Functional {
  public readonly struct Option<A> : IEnumerable<A>, IEquatable<Option<A>> {
    public static readonly Option<A> None = default;
    readonly A value;
    public readonly bool isSome;

    public Option(A value) { this.value = value; isSome = true; }
    public static implicit operator Option<A>(NoneBuilder _) => None;

    public bool isNone => !isSome;
    public Option<A> none => None;
    public A get => isSome ? value : throw new InvalidOperationException("Option#get on None");
    public A __unsafeGetValue => value;

    public A getOrElse(A a) => isSome ? value : a;
    public A getOrElse(Func<A> f) => isSome ? value : f();
    public A getOrThrow(string message) => isSome ? value : throw new InvalidOperationException(message);

    public Option<B> map<B>(Func<A, B> f) => isSome ? new Option<B>(f(value)) : Option<B>.None;
    public Option<B> flatMap<B>(Func<A, Option<B>> f) => isSome ? f(value) : Option<B>.None;
    public Option<C> SelectMany<B, C>(Func<A, Option<B>> f, Func<A, B, C> g) => flatMap(f, g);
    public Option<C> flatMap<B, C>(Func<A, Option<B>> f, Func<A, B, C> g) {
      if (isNone) return Option<C>.None;
      var a = value;
      return f(a).map(b => g(a, b));
    }
    public Option<A> filter(Func<A, bool> p) => isSome && p(value) ? this : None;
    public Option<A> filter(bool keep) => keep ? this : None;
    public bool exists(Func<A, bool> p) => isSome && p(value);
    public bool exists(A a) => contains(a);
    public bool contains(A a) => isSome && EqualityComparer<A>.Default.Equals(value, a);
    public B fold<B>(B ifNone, Func<A, B> ifSome) => isSome ? ifSome(value) : ifNone;
    public B fold<B>(Func<B> ifNone, Func<A, B> ifSome) => isSome ? ifSome(value) : ifNone();
    public void voidFold(Action ifNone, Act<A> ifSome) { if (isSome) ifSome(value); else ifNone(); }
    public void each(Action<A> f) { if (isSome) f(value); }
    public void voreach(Action<A> f) { if (isSome) f(value); }
    public Option<A> tap(Action<A> f) { if (isSome) f(value); return this; }

    public Option<Tpl<A, B>> zip<B>(Option<B> o) => zip(o, F.t);
    public Option<C> zip<B, C>(Option<B> o, Func<A, B, C> f) =>
      isSome && o.isSome ? new Option<C>(f(value, o.__unsafeGetValue)) : Option<C>.None;

    public Either<A, B> toLeft<B>(Func<B> right) => isSome ? new Either<A, B>(value) : new Either<A, B>(right());
    public Either<B, A> toRight<B>(Func<B> left) => isSome ? new Either<B, A>(value) : new Either<B, A>(left());

    public IEnumerable<A> asEnum() => this;
    public IEnumerator<A> GetEnumerator() { if (isSome) yield return value; }
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

    public bool Equals(Option<A> o) =>
      isSome == o.isSome && (isNone || EqualityComparer<A>.Default.Equals(value, o.value));
    public override bool Equals(object o) => o is Option<A> opt && Equals(opt);
    public override int GetHashCode() => isSome ? EqualityComparer<A>.Default.GetHashCode(value) : 0;
    // a || b is a when a is Some, else b; a | value is a's value or the given one.
    public static Option<A> operator |(Option<A> a, Option<A> b) => a.isSome ? a : b;
    public static A operator |(Option<A> a, A b) => a.getOrElse(b);
    public static bool operator true(Option<A> a) => a.isSome;
    public static bool operator false(Option<A> a) => a.isNone;
    public static bool operator ==(Option<A> a, Option<A> b) => a.Equals(b);
    public static bool operator !=(Option<A> a, Option<A> b) => !a.Equals(b);
    public override string ToString() => isSome ? $"Some({value})" : "None";
  }

  public static class Some {
    public static Option<A> a<A>(A a) => new Option<A>(a);
  }

  public static class Option {
    public static Option<A> some<A>(this A a) => new Option<A>(a);
    public static Option<A> flatten<A>(this Option<Option<A>> o) => o.isSome ? o.__unsafeGetValue : Option<A>.None;
    public static A getOrNull<A>(this Option<A> o) where A : class => o.isSome ? o.__unsafeGetValue : null;
    // Both values joined by f when both are there, else whichever is.
    public static Option<A> join<A>(this Option<A> a, Option<A> b, Func<A, A, A> f) =>
      a.isSome ? (b.isSome ? new Option<A>(f(a.__unsafeGetValue, b.__unsafeGetValue)) : a) : b;
    // Each element of the held sequence as Some; nothing when None.
    public static IEnumerable<Option<A>> extract<A>(this Option<IEnumerable<A>> o) {
      if (o.isSome) foreach (var a in o.__unsafeGetValue) yield return new Option<A>(a);
    }
    public static IEnumerable<A> flatten<A>(this IEnumerable<Option<A>> e) { foreach (var o in e) if (o.isSome) yield return o.__unsafeGetValue; }
  }
}
