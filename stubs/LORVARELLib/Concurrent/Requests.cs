// Stand-in for the maker's library (com.beltelor.LORVARELLib.Concurrent): cancellable web requests as futures,
// a queue running at most N futures at once, and engine async operations as futures.
using System;
using System.Collections;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Concurrent {
  // A value with a way to cancel the work behind it.
  public sealed class Cancellable<A> {
    public readonly A value;
    readonly Fn<bool> _cancel;
    public Cancellable(A value, Fn<bool> cancel) { this.value = value; _cancel = cancel; }
    // True if the work was cancelled, false if it was already done.
    public bool cancel() => _cancel();
  }

  public static class CancellableExts {
    // The result, from a future that never completes if the work is cancelled.
    public static Future<A> asNonCancellable<A>(this Cancellable<Future<Either<Cancelled, A>>> c) =>
      c.value.flatMap(e => e.rightValue.toFuture());

    // The value on success; never completes on an error.
    public static Future<B> dropError<A, B>(this Future<Either<A, B>> f) => f.flatMap(e => e.rightValue.toFuture());
  }

  public struct Cancelled {
    public static readonly Cancelled instance = default;
    public override string ToString() => nameof(Cancelled);
  }

  public struct WWWError {
    public readonly WWW www;
    public readonly string error;
    public WWWError(WWW www) { this.www = www; error = www.error; }
    public override string ToString() => $"WWWError({www.url}: {error})";
  }

  public static class WWWExts {
    // Completes when the request is done, with its error if it has one, unless cancelled before.
    public static Cancellable<Future<Either<Cancelled, Either<WWWError, WWW>>>> toFuture(this WWW www) {
      var f = Future<Either<Cancelled, Either<WWWError, WWW>>>.async(out var p);
      var cr = ASync.StartCoroutine(wait(www, () => p.tryComplete(
        www.error != null ? new Either<WWWError, WWW>(new WWWError(www)) : new Either<WWWError, WWW>(www)
      )));
      return new Cancellable<Future<Either<Cancelled, Either<WWWError, WWW>>>>(f, () => {
        if (!p.tryComplete(Cancelled.instance)) return false;
        cr.stop();
        www.Dispose();
        return true;
      });
    }

    static IEnumerator wait(WWW www, Action done) {
      while (!www.isDone) yield return null;
      done();
    }

    public static Cancellable<Future<Either<Cancelled, Either<WWWError, Texture2D>>>> asTexture(
      this Cancellable<Future<Either<Cancelled, Either<WWWError, WWW>>>> c
    ) => new Cancellable<Future<Either<Cancelled, Either<WWWError, Texture2D>>>>(
      c.value.map(e => e.mapRight(e2 => e2.mapRight(www => www.texture))), c.cancel
    );
  }

  // Runs at most maxTasks of the futures at once; the others wait in line.
  public sealed class ASyncNAtATimeQueue<Params, Return> {
    readonly Fn<Params, Future<Return>> execute;
    readonly int maxTasks;
    readonly Queue<Action> waiting = new Queue<Action>();
    int running;

    public ASyncNAtATimeQueue(Fn<Params, Future<Return>> execute, int maxTasks) {
      this.execute = execute;
      this.maxTasks = maxTasks;
    }

    public Future<Return> enqueue(Params p) {
      var f = Future<Return>.async(out var promise);
      void run() {
        running++;
        execute(p).onComplete(r => {
          running--;
          promise.complete(r);
          if (waiting.Count > 0 && running < maxTasks) waiting.Dequeue()();
        });
      }
      if (running < maxTasks) run(); else waiting.Enqueue(run);
      return f;
    }
  }

  public static class ASyncNAtATimeQueue {
    public static ASyncNAtATimeQueue<Params, Return> create<Params, Return>(
      Fn<Params, Future<Return>> execute, int maxTasks
    ) => new ASyncNAtATimeQueue<Params, Return>(execute, maxTasks);
  }
}

namespace com.beltelor.LORVARELLib.Extensions {
  public static class AsyncOperationFutureExts {
    // Completes with the operation when it is done.
    public static Concurrent.Future<AsyncOperation> toFuture(this AsyncOperation op) =>
      Concurrent.Future<AsyncOperation>.async(p => op.completed += o => p.tryComplete(o));
  }
}
