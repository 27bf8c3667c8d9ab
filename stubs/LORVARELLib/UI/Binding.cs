// Stand-in for the maker's library (com.beltelor.LORVARELLib.binding): binding reactive values to coroutines.
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELLib.binding {
  public static class Unity {
    // Starts a coroutine for every value; the one started for the previous value is stopped first.
    public static ISubscription bind<A>(this IRxVal<A> rx, IDisposableTracker tracker, System.Fn<A, Concurrent.Coroutine> f) {
      Concurrent.Coroutine current = null;
      var sub = rx.subscribe(tracker, a => {
        current?.stop();
        current = f(a);
      });
      tracker.track(new Subscription(() => current?.stop()));
      return sub;
    }
  }
}
