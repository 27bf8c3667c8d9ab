// Stand-in for the maker's library (com.beltelor.LORVARELLib.Functional): a lazy value seen as a future.
using com.beltelor.LORVARELLib.Concurrent;

namespace com.beltelor.LORVARELLib.Functional {
  public static class LazyValFutureExts {
    // Completes when the lazy value is computed; does not compute it.
    public static Future<A> asFuture<A>(this LazyVal<A> l) {
      var future = Future<A>.async(out var promise);
      l.onComplete(a => promise.complete(a));
      return future;
    }
  }
}
