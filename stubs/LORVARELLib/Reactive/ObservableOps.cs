// Stand-in for the maker's library (com.beltelor.LORVARELLib.Reactive): operators on observables.
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Reactive {
  public static class ObservableOps {
    static ISubscription sub<A>(IObservable<A> o, Act<A> f) => o.subscribe(NoOpDisposableTracker.instance, f);

    public static global::IObservable<B> map<A, B>(this IObservable<A> o, Fn<A, B> f) =>
      new Observable<B>(onNext => sub(o, a => onNext(f(a))));

    public static global::IObservable<A> filter<A>(this IObservable<A> o, Fn<A, bool> p) =>
      new Observable<A>(onNext => sub(o, a => { if (p(a)) onNext(a); }));

    public static global::IObservable<B> collect<A, B>(this IObservable<A> o, Fn<A, Option<B>> f) =>
      o.flatMapOpt(f);

    internal static global::IObservable<B> flatMapOpt<A, B>(this IObservable<A> o, Fn<A, Option<B>> f) =>
      new Observable<B>(onNext => sub(o, a => { foreach (var b in f(a)) onNext(b); }));

    // Each value of the observable that f gives for each event, until the source unsubscribes.
    public static global::IObservable<B> flatMap<A, B>(this IObservable<A> o, Fn<A, IObservable<B>> f) =>
      new Observable<B>(onNext => {
        var inner = new List<ISubscription>();
        var outer = sub(o, a => inner.Add(sub(f(a), onNext)));
        return new Subscription(() => {
          outer.unsubscribe();
          foreach (var s in inner) s.unsubscribe();
        });
      });

    // Events of both.
    public static global::IObservable<A> join<A, B>(this IObservable<A> a, IObservable<B> b) where B : A =>
      joinAll(new[] { a, b.map(x => (A) x) });
    public static global::IObservable<A> joinAll<A>(this IObservable<A> a, IEnumerable<IObservable<A>> others) =>
      joinAll(new[] { a }.Concat(others));
    public static global::IObservable<A> joinAll<A>(this IEnumerable<IObservable<A>> observables) {
      var list = observables.ToArray();
      return new Observable<A>(onNext => {
        var subs = list.Select(o => sub(o, onNext)).ToArray();
        return new Subscription(() => { foreach (var s in subs) s.unsubscribe(); });
      });
    }
    public static global::IObservable<Unit> joinDiscard<A, B>(this IObservable<A> a, IObservable<B> b) =>
      a.map(_ => Unit.instance).join(b.map(_ => Unit.instance));

    // Latest values of both, once each has pushed.
    public static global::IObservable<R> zip<A, B, R>(this IObservable<A> a, IObservable<B> b, Fn<A, B, R> f) =>
      new Observable<R>(onNext => {
        Option<A> la = default;
        Option<B> lb = default;
        var sa = sub(a, v => { la = v.some(); if (lb.isSome) onNext(f(v, lb.__unsafeGetValue)); });
        var sb = sub(b, v => { lb = v.some(); if (la.isSome) onNext(f(la.__unsafeGetValue, v)); });
        return sa.join(sb);
      });
    public static global::IObservable<Tpl<A, B>> zip<A, B>(this IObservable<A> a, IObservable<B> b) => a.zip(b, F.t);

    public static ISubscription subscribeForOneEvent<A>(this IObservable<A> o, IDisposableTracker tracker, Act<A> onNext) {
      ISubscription s = null;
      var done = false;
      s = o.subscribe(tracker, a => {
        if (done) return;
        done = true;
        s?.unsubscribe();
        onNext(a);
      });
      if (done) s.unsubscribe();
      return s;
    }

    public static ISubscription subscribeForOneEvent<A>(this IObservable<A> o, Act<A> onNext) =>
      o.subscribeForOneEvent(NoOpDisposableTracker.instance, onNext);

    // At most one event per duration of game time.
    public static global::IObservable<A> onceEvery<A>(this IObservable<A> o, Duration duration) =>
      new Observable<A>(onNext => {
        var next = float.NegativeInfinity;
        return sub(o, a => {
          if (Time.time < next) return;
          next = Time.time + duration.seconds;
          onNext(a);
        });
      });

    public static IRxVal<A> toRxVal<A>(this IObservable<A> o, A initial) {
      var r = new RxRef<A>(initial);
      sub(o, a => r.value = a);
      return r;
    }

    // Completes with the first event.
    public static Future<A> toFuture<A>(this IObservable<A> o) {
      var f = Future<A>.async(out var p);
      o.subscribeForOneEvent(NoOpDisposableTracker.instance, a => p.tryComplete(a));
      return f;
    }
  }
}
