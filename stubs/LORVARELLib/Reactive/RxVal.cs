// Stand-in for the maker's library (com.beltelor.LORVARELLib.Reactive): reactive values (IRxVal, IRxRef) that hold
// their latest value, give it to each new subscriber at once and then publish each change.
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Reactive {
  public interface IRxVal<out A> : global::IObservable<A> {
    A value { get; }
    // Each new value, without the current one.
    global::IObservable<A> changed { get; }
  }

  public interface IRxRef<A> : IRxVal<A>, Ref<A> {
    new A value { get; set; }
  }

  public class RxRef<A> : Observable<A>, IRxRef<A> {
    Subject<A> changes = new Subject<A>();
    A _value;

    public RxRef(A initial) { _value = initial; }

    public global::IObservable<A> changed => changes;

    public A value {
      get => _value;
      set {
        if (EqualityComparer<A>.Default.Equals(_value, value)) return;
        _value = value;
        changes.push(value);
      }
    }

    protected override ISubscription subscribeNow(Act<A> onNext) {
      var sub = changes.subscribe(NoOpDisposableTracker.instance, onNext);
      onNext(_value);
      return sub;
    }

    // Holds `a` again with no subscribers, as a static value does when the player starts again.
    internal void reset(A a) { _value = a; changes = new Subject<A>(); }

    public override string ToString() => $"RxRef({_value})";
  }

  public static class RxRef {
    public static RxRef<A> a<A>(A value) => new RxRef<A>(value);
  }

  public static class RxVal {
    // A value that never changes.
    public static IRxVal<A> a<A>(A value) => new RxRef<A>(value);
    public static IRxVal<A> cached<A>(A value) => new RxRef<A>(value);

    // A value kept equal to compute() over the latest values, recomputed whenever a source pushes.
    internal static IRxVal<B> derived<B>(Fn<B> compute, params Reactive.IObservable<object>[] sources) {
      var r = new RxRef<B>(compute());
      foreach (var s in sources) s.subscribe(NoOpDisposableTracker.instance, _ => r.value = compute());
      return r;
    }
  }

  public static class RxValOps {
    public static IRxVal<B> map<A, B>(this IRxVal<A> rx, Fn<A, B> f) {
      var r = new RxRef<B>(f(rx.value));
      rx.subscribe(NoOpDisposableTracker.instance, a => r.value = f(a));
      return r;
    }

    // Follows the value that the latest f(a) holds.
    public static IRxVal<B> flatMap<A, B>(this IRxVal<A> rx, Fn<A, IRxVal<B>> f) {
      var inner = f(rx.value);
      var r = new RxRef<B>(inner.value);
      ISubscription innerSub = Subscription.empty;
      rx.subscribe(NoOpDisposableTracker.instance, a => {
        innerSub.unsubscribe();
        innerSub = f(a).subscribe(NoOpDisposableTracker.instance, b => r.value = b);
      });
      return r;
    }

    public static IRxVal<R> zip<A, B, R>(this IRxVal<A> a, IRxVal<B> b, Fn<A, B, R> f) =>
      RxVal.derived(() => f(a.value, b.value), box(a), box(b));
    public static IRxVal<Tpl<A, B>> zip<A, B>(this IRxVal<A> a, IRxVal<B> b) => a.zip(b, F.t);
    public static IRxVal<R> zip<A, B, C, R>(this IRxVal<A> a, IRxVal<B> b, IRxVal<C> c, Func<A, B, C, R> f) =>
      RxVal.derived(() => f(a.value, b.value, c.value), box(a), box(b), box(c));
    public static IRxVal<Tpl<A, B, C>> zip<A, B, C>(this IRxVal<A> a, IRxVal<B> b, IRxVal<C> c) => a.zip(b, c, F.t);
    public static IRxVal<R> zip<A, B, C, D, R>(
      this IRxVal<A> a, IRxVal<B> b, IRxVal<C> c, IRxVal<D> d, Func<A, B, C, D, R> f
    ) => RxVal.derived(() => f(a.value, b.value, c.value, d.value), box(a), box(b), box(c), box(d));

    public static IRxVal<R> map<A, B, R>(this IRxVal<Tpl<A, B>> rx, Fn<A, B, R> f) => rx.map(t => f(t._1, t._2));
    public static IRxVal<Option<B>> mapT<A, B>(this IRxVal<Option<A>> rx, Fn<A, B> f) => rx.map(o => o.map(a => f(a)));
    public static IRxVal<A> asVal<A>(this IRxVal<A> rx) => rx;

    // Follows the value that f gives for the current Some; None while the value is None.
    public static IRxVal<Option<B>> optFlatMap<A, B>(this IRxVal<Option<A>> rx, Fn<A, IRxVal<B>> f) =>
      rx.flatMap(o => o.fold(RxVal.a(Option<B>.None), a => f(a).map(b => b.some())));
    public static IRxVal<Option<B>> optFlatMap<A, B>(this IRxVal<Option<A>> rx, Fn<A, IRxVal<Option<B>>> f) =>
      rx.flatMap(o => o.fold(RxVal.a(Option<B>.None), a => f(a)));

    // Some(value) of the reactive value while there is one.
    public static IRxVal<Option<A>> extract<A>(this Option<IRxVal<A>> o) =>
      o.fold(RxVal.a(Option<A>.None), rx => rx.map(a => a.some()));

    // f over all the current values, recomputed when any changes.
    public static IRxVal<B> traverse<A, B>(this IEnumerable<IRxVal<A>> rxs, Fn<IEnumerable<A>, B> f) {
      var list = rxs.ToArray();
      return RxVal.derived(() => f(list.Select(rx => rx.value).ToArray()), list.Select(box).ToArray());
    }

    // True while any of them holds the given value.
    public static IRxVal<bool> anyOf(this IEnumerable<IRxVal<bool>> rxs, bool initialValue) =>
      rxs.traverse(bools => bools.Contains(initialValue));
    public static IRxVal<bool> anyOf(IEnumerable<IRxVal<bool>> rxs) => rxs.anyOf(true);

    public static global::IObservable<A> changedValues<A>(this IRxVal<A> rx) => rx.changed;

    // Subscribes, with the current value first.
    public static ISubscription connect<A>(this IRxVal<A> rx, Act<A> onNext) =>
      rx.subscribe(NoOpDisposableTracker.instance, onNext);

    static Reactive.IObservable<object> box<A>(IRxVal<A> rx) => new Observable<object>(
      onNext => rx.subscribe(NoOpDisposableTracker.instance, a => onNext(a))
    );

    // Each change as (old value, new value).
    public static global::IObservable<Tpl<A, A>> changes<A>(this IRxVal<A> rx) =>
      rx.changesOpt().flatMapOpt(t => t._1.map(old => F.t(old, t._2)));

    // The current value with None before it, then each change as (Some(old value), new value).
    public static global::IObservable<Tpl<Option<A>, A>> changesOpt<A>(this IRxVal<A> rx) =>
      new Observable<Tpl<Option<A>, A>>(onNext => {
        var last = Option<A>.None;
        return rx.subscribe(NoOpDisposableTracker.instance, a => {
          var prev = last;
          last = a.some();
          onNext(F.t(prev, a));
        });
      });
  }
}
