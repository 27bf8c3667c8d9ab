/*
 * Starts a WWW download of a URL and turns it into a cancellable future texture, whose result is a
 * cancellation, a WWW error or the texture.
 */
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace Assets.Code.Screens.MoreGames {
  public class PromoImageFetcher  {
    public static Cancellable<Future<Either<Cancelled, Either<WWWError, Texture2D>>>> fetch(Url url) {
      var cancellable = new WWW((string)url).toFuture().asTexture();
      // The start and completion lines are logged only when debug logging is on, and the same
      // cancellable is returned either way.
      if (Log.d.isDebug()) {
        var log = Log.@default.withScope($"{nameof(PromoImageFetcher)}#{nameof(fetch)}({url})");
        log.debug("start");
        var future = cancellable.value;
        future.onComplete(result => log.debug($"completed: {result}"));
      }
      return cancellable;
    }
  }
}
