/*
 * Bridges DOTween tweens to the library's async types: a tween becomes a Future completed with
 * Unit when it finishes, or an IDisposable whose disposal kills the tween.
 */
using System;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;

namespace Assets.Code.Utils {
  public static class DoTweenExts {
    public static Future<Unit> toFuture(this Tween tween) {
      Promise<Unit> promise;
      var fu = Future<Unit>.async(out promise);
      tween.OnComplete(() => promise.tryComplete(F.unit));
      return fu;
    }
  }

  public static class DoTweenUtils {
    public static IDisposable toDisposable(this Tween tween) =>
      new Subscription(() => tween.Kill());
  }
}
