// Stand-in for the maker's library (com.beltelor.LORVARELLib.Concurrent): Future, a value that arrives once, and
// Promise, the side that completes it. Callbacks run when it completes, or at once if it already has.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELLib.Concurrent {
  public sealed class Future<A> {
    Option<A> _value;
    List<Act<A>> listeners;

    Future() { }

    public Option<A> value => _value;
    public bool isCompleted => _value.isSome;

    internal bool tryComplete(A a) {
      if (_value.isSome) return false;
      _value = a.some();
      var ls = listeners;
      listeners = null;
      if (ls != null) foreach (var l in ls) l(a);
      return true;
    }

    public void onComplete(Act<A> f) {
      if (_value.isSome) f(_value.__unsafeGetValue);
      else (listeners ??= new List<Act<A>>()).Add(f);
    }

    // Runs f when completed, unless unsubscribed before.
    public ISubscription onCompleteCancellable(Act<A> f) {
      var sub = new Subscription(() => { });
      onComplete(a => { if (sub.isSubscribed) f(a); });
      return sub;
    }

    // Waits in a coroutine until completed.
    public IEnumerator coroutineWait() {
      while (!isCompleted) yield return null;
    }

    public Future<B> map<B>(Fn<A, B> f) => Future<B>.async(p => onComplete(a => p.complete(f(a))));
    public Future<B> flatMap<B>(Fn<A, Future<B>> f) => Future<B>.async(p => onComplete(a => f(a).onComplete(p.complete)));
    public Future<C> flatMap<B, C>(Fn<A, Future<B>> f, Fn<A, B, C> g) => flatMap(a => f(a).map(b => g(a, b)));

    // The events of the observable that f gives, once completed.
    public global::IObservable<B> flatMap<B>(Fn<A, Reactive.IObservable<B>> f) => new Observable<B>(onNext => {
      var inner = Option<ISubscription>.None;
      var sub = onCompleteCancellable(a => inner = f(a).subscribe(NoOpDisposableTracker.instance, onNext).some());
      return new Subscription(() => {
        sub.unsubscribe();
        foreach (var s in inner) s.unsubscribe();
      });
    });

    // Both values, once both have arrived.
    public Future<C> zip<B, C>(Future<B> fb, Fn<A, B, C> f) => flatMap(a => fb.map(b => f(a, b)));
    public Future<Tpl<A, B>> zip<B>(Future<B> fb) => zip(fb, F.t);

    // None until completed, then Some(value).
    public IRxVal<Option<A>> toRxVal() {
      var r = RxRef.a(_value);
      onComplete(a => r.value = a.some());
      return r;
    }
    public IRxVal<A> toRxVal(A whileNotCompleted) {
      var r = RxRef.a(_value.getOrElse(whileNotCompleted));
      onComplete(a => r.value = a);
      return r;
    }

    // Some(value) if it arrives within the duration, None otherwise.
    public Future<Option<A>> timeout(Duration duration, ITimeContext tc) {
      var f = Future<Option<A>>.async(out var p);
      onComplete(a => p.tryComplete(a.some()));
      tc.after(duration, () => p.tryComplete(Option<A>.None));
      return f;
    }

    public static Future<A> successful(A a) {
      var f = new Future<A>();
      f._value = a.some();
      return f;
    }
    public static Future<A> unfulfilled => new Future<A>();

    public static Future<A> async(out Promise<A> promise) {
      var f = new Future<A>();
      promise = new Promise<A>(f);
      return f;
    }
    public static Future<A> async(Act<Promise<A>> body) {
      var f = async(out var p);
      body(p);
      return f;
    }
    public static Future<A> async(Act<Promise<A>, Future<A>> body) {
      var f = async(out var p);
      body(p, f);
      return f;
    }

    public override string ToString() => $"Future({_value})";
  }

  public sealed class Promise<A> {
    public readonly Future<A> future;
    internal Promise(Future<A> future) { this.future = future; }
    public bool tryComplete(A a) => future.tryComplete(a);
    public void complete(A a) {
      if (!future.tryComplete(a)) throw new InvalidOperationException($"Promise already completed with {future.value}, tried {a}");
    }
    public override string ToString() => $"Promise({future.value})";
  }

  public static class Future {
    public static Future<A> successful<A>(A a) => Future<A>.successful(a);
    public static Future<A> unfulfilled<A>() => Future<A>.unfulfilled;
    public static Future<A> async<A>(out Promise<A> promise) => Future<A>.async(out promise);
    public static Future<A> a<A>(Act<Promise<A>> body) => Future<A>.async(body);

    // The first of them to complete.
    public static Future<A> firstOf<A>(IEnumerable<Future<A>> futures) => Future<A>.async(p => {
      foreach (var f in futures) f.onComplete(a => p.tryComplete(a));
    });

    public static Future<A> delay<A>(Duration duration, A value, ITimeContext tc = null) => Future<A>.async(p =>
      (tc ?? TimeContext.playMode).after(duration, () => p.tryComplete(value))
    );

    // Completes when the coroutine finishes.
    public static Future<Unit> fromCoroutine(Coroutine coroutine) => Future<Unit>.async(p =>
      coroutine.onFinish(() => p.tryComplete(Unit.instance))
    );
    public static Future<Unit> fromCoroutine(IEnumerator enumerator) => fromCoroutine(ASync.StartCoroutine(enumerator));
  }

  public static class FutureExts {
    // The value of the inner reactive value once it arrives; whileNotCompleted until then.
    public static IRxVal<A> toRxVal<A>(this Future<IRxVal<A>> f, A whileNotCompleted) {
      var r = RxRef.a(whileNotCompleted);
      f.onComplete(rx => rx.subscribe(NoOpDisposableTracker.instance, a => r.value = a));
      return r;
    }

    public static Future<A> toFuture<A>(this Option<A> o) => o.isSome ? Future.successful(o.__unsafeGetValue) : Future<A>.unfulfilled;

    // Completes with the value if it is Some; never if None.
    public static Future<A> extract<A>(this Future<Option<A>> f) => f.flatMap(o => o.toFuture());
  }

}
