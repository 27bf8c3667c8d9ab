// Stand-in for the maker's library (com.beltelor.LORVARELLib.Functional): LazyVal, a value computed once, on first use.
using System;
using System.Collections;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Functional {
  public interface LazyVal<out A> {
    bool isCompleted { get; }
    A strict { get; }
    void onComplete(Action<A> f);
  }

  public class LazyValImpl<A> : LazyVal<A> {
    Func<A> compute;
    A value;
    List<Action<A>> listeners;
    public bool isCompleted { get; private set; }

    public LazyValImpl(Func<A> compute) { this.compute = compute; }

    public A strict { get {
      if (!isCompleted) {
        value = compute();
        isCompleted = true;
        compute = null;
        var ls = listeners; listeners = null;
        if (ls != null) foreach (var l in ls) l(value);
      }
      return value;
    } }

    public void onComplete(Action<A> f) {
      if (isCompleted) f(value);
      else (listeners ??= new List<Action<A>>()).Add(f);
    }
  }

  // An already known value, also usable as a one-element list of lazy values.
  public sealed class LazyValLifted<A> : LazyValImpl<A>, IEnumerable<LazyVal<A>> {
    public LazyValLifted(A a) : base(() => a) { _ = strict; }
    public IEnumerator<LazyVal<A>> GetEnumerator() { yield return this; }
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  // A view of another lazy value: forcing it forces the source, and it completes when the source does.
  sealed class LazyValView<A, B> : LazyVal<B> {
    readonly LazyVal<A> source;
    readonly Func<A, B> f;
    public LazyValView(LazyVal<A> source, Func<A, B> f) { this.source = source; this.f = f; }
    public bool isCompleted => source.isCompleted;
    public B strict => f(source.strict);
    public void onComplete(Action<B> g) => source.onComplete(a => g(f(a)));
  }

  public static class LazyValExts {
    public static LazyVal<B> upcast<A, B>(this LazyVal<A> l) where A : B => new LazyValView<A, B>(l, a => a);
    public static LazyVal<B> upcast<B>(this LazyVal<B> l) => l;
    // A part of this lazy value, there once this one is.
    public static LazyVal<B> project<A, B>(this LazyVal<A> l, Func<A, B> f) => new LazyValView<A, B>(l, f);
  }
}
