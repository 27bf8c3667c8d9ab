// Stand-in for the maker's library (com.beltelor.LORVARELLib.Reactive): subscriptions, undone once by unsubscribe.
using System;

namespace com.beltelor.LORVARELLib.Reactive {
  public interface ISubscription : IDisposable {
    bool isSubscribed { get; }
    bool unsubscribe();
  }

  // Runs its action once, on the first unsubscribe.
  public sealed class Subscription : ISubscription {
    public static readonly ISubscription empty = new Subscription(() => { });
    Action onUnsubscribe;
    public Subscription(Action onUnsubscribe) { this.onUnsubscribe = onUnsubscribe; }
    public bool isSubscribed => onUnsubscribe != null;
    public bool unsubscribe() {
      var a = onUnsubscribe;
      if (a == null) return false;
      onUnsubscribe = null;
      a();
      return true;
    }
    public void Dispose() => unsubscribe();
  }

  public static class SubscriptionExts {
    // Unsubscribes from all of them.
    public static ISubscription join(this ISubscription a, params ISubscription[] others) => new Subscription(() => {
      a.unsubscribe();
      foreach (var o in others) o.unsubscribe();
    });
  }
}
