// Stand-in for the maker's game framework (com.beltelor.LORVARELGame.Init): subsystems that start on first use, and the stateful cross-promotion config.
using System;
using System.Collections.Immutable;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Init {
  public interface IImmediateConfig { }

  public interface IDelayedInitSubsystem<A> {
    Future<A> future { get; }
    Option<A> tryInit();
    IDelayedInitSubsystem<B> map<B>(string name, Fn<A, Option<B>> f);
  }

  // tryInit runs the initializer until it gives a value; the future completes with the first one.
  public class DelayedInitSubsystem<A> : IDelayedInitSubsystem<A> {
    readonly string name;
    readonly Fn<Option<A>> initializer;
    readonly Promise<A> promise;
    Option<A> result = Option<A>.None;
    public Future<A> future { get; }

    public DelayedInitSubsystem(string name, Fn<Option<A>> initializer) {
      this.name = name;
      this.initializer = initializer;
      future = Future<A>.async(out promise);
    }

    public Option<A> tryInit() {
      if (result.isNone) {
        // The initializer may itself complete this subsystem (through a mapped one): first result wins.
        var r = initializer();
        if (result.isNone && r.isSome) { result = r; promise.complete(r.get); }
      }
      return result;
    }

    public IDelayedInitSubsystem<B> map<B>(string name, Fn<A, Option<B>> f) {
      var mapped = new DelayedInitSubsystem<B>(name, () => tryInit().flatMap(a => f(a)));
      future.onComplete(_ => mapped.tryInit());
      return mapped;
    }

    public override string ToString() => $"DelayedInitSubsystem({name}, {result})";
  }

  public class TLPXPromoStatefulConfig {
    public readonly ImmutableArray<XPromoGridButtonStatefulSettings> apps;
    public readonly TLPXPromoSharedConfig shared;

    public TLPXPromoStatefulConfig(ImmutableArray<XPromoGridButtonStatefulSettings> apps, TLPXPromoSharedConfig shared) {
      this.apps = apps;
      this.shared = shared;
    }
  }
}
