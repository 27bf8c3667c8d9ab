// Stand-in for the maker's library (com.beltelor.LORVARELLib.Net): the cross-game subscription's state as the subscription window reads it.
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELLib.Net {
  public class Subscribers {
    public class Subscription {
      public readonly IRxVal<bool> isSubscribed, contactingServer;
      public Subscription(IRxVal<bool> isSubscribed, IRxVal<bool> contactingServer) {
        this.isSubscribed = isSubscribed; this.contactingServer = contactingServer;
      }
    }

    public class Configs {
      public readonly IObservable<TLPXPromoStatefulConfig> xpromo;
      public Configs(IObservable<TLPXPromoStatefulConfig> xpromo) { this.xpromo = xpromo; }
    }

    public readonly Subscription subscription;
    public readonly Configs configs;
    public Subscribers(Subscription subscription, Configs configs) { this.subscription = subscription; this.configs = configs; }
    // The cross-promotion config arrives once its subsystem has started.
    public Subscribers(
      IDelayedInitSubsystem<TLPXPromoStatefulConfig> xpromo, IRxVal<bool> isSubscribed, IRxVal<bool> contactingServer
    ) : this(
      new Subscription(isSubscribed, contactingServer),
      new Configs(new Observable<TLPXPromoStatefulConfig>(onNext => xpromo.future.onCompleteCancellable(onNext)))
    ) { }
  }

  // Settings of the subscription offer.
  public class Subscriptions { }
}
