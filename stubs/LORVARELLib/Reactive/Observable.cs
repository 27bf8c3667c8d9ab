// Stand-in for the maker's library (com.beltelor.LORVARELLib.Reactive): observables, observers and subjects.
// The game's files import both System and this namespace, so the interfaces the files name unqualified
// (IObservable, IObserver) are declared once more, deriving from these, in the global namespace (its
// types are found before any using's), which keeps System's of the same name out of the way.
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Components.dispose;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Reactive {
  public interface IObserver<in A> { void push(A value); }

  public interface IObservable<out A> {
    ISubscription subscribe(IDisposableTracker tracker, Act<A> onNext);
    // The caller's name, file and line are what a debugger of subscriptions would show; unused here.
    ISubscription subscribe(
      GameObject gameObject, Act<A> onNext,
      string callerMemberName = "", string callerFilePath = "", int callerLineNumber = 0
    ) => subscribe(gameObject.asDisposableTracker(), onNext);
    ISubscription subscribe(Act<A> onNext) => subscribe(NoOpDisposableTracker.instance, onNext);
  }

  // An observable made of the function that subscribes to it.
  public class Observable<A> : global::IObservable<A> {
    public static readonly global::IObservable<A> empty = new Observable<A>(_ => Subscription.empty);
    readonly Fn<Act<A>, ISubscription> subscribeFn;

    public Observable(Fn<Act<A>, ISubscription> subscribeFn) { this.subscribeFn = subscribeFn; }
    protected Observable() { }

    protected virtual ISubscription subscribeNow(Act<A> onNext) => subscribeFn(onNext);

    public ISubscription subscribe(IDisposableTracker tracker, Act<A> onNext) {
      var sub = subscribeNow(onNext);
      tracker.track(sub);
      return sub;
    }
    public ISubscription subscribe(
      GameObject gameObject, Act<A> onNext,
      string callerMemberName = "", string callerFilePath = "", int callerLineNumber = 0
    ) => subscribe(gameObject.asDisposableTracker(), onNext);
    public ISubscription subscribe(Act<A> onNext) => subscribe(NoOpDisposableTracker.instance, onNext);
  }

  public static class Observable {
    // Pushes once every frame, from the frame after it is subscribed to.
    public static readonly global::IObservable<Unit> everyFrame = new Observable<Unit>(onNext => {
      var cr = Concurrent.ASync.EveryFrame(() => { onNext(Unit.instance); return true; });
      return new Subscription(cr.stop);
    });
  }

  // Pushes each value to those subscribed at the time.
  public class Subject<A> : Observable<A>, global::IObserver<A> {
    readonly List<Subscription> observers = new List<Subscription>();
    readonly Dictionary<Subscription, Act<A>> fns = new Dictionary<Subscription, Act<A>>();
    public int subscribers => observers.Count;

    protected override ISubscription subscribeNow(Act<A> onNext) {
      Subscription sub = null;
      sub = new Subscription(() => { observers.Remove(sub); fns.Remove(sub); });
      observers.Add(sub);
      fns[sub] = onNext;
      return sub;
    }

    public void push(A value) {
      foreach (var s in observers.ToArray()) if (fns.TryGetValue(s, out var f)) f(value);
    }
  }

  public static class Subject {
    public static Subject<A> a<A>() => new Subject<A>();
  }
}

public interface IObservable<out A> : com.beltelor.LORVARELLib.Reactive.IObservable<A> { }
public interface IObserver<in A> : com.beltelor.LORVARELLib.Reactive.IObserver<A> { }
