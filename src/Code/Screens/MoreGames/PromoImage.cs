/*
 * Pairs a promo image name with two texture downloads: a thumbnail started at construction and a
 * main image started only when first requested. Dispose releases both: each download is cancelled
 * if still possible, otherwise any texture it produced is destroyed. Debug logging of these steps
 * is set up only when debug logging is enabled.
 */
using System;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;
using static com.beltelor.LORVARELLib.Functional.F;

namespace Assets.Code.Screens.MoreGames {
    public class PromoImage : IDisposable {
        public readonly string name;
        public readonly Cancellable<Future<Either<Cancelled, Either<WWWError, Texture2D>>>> thumbnail;
        public readonly LazyVal<Cancellable<Future<Either<Cancelled, Either<WWWError, Texture2D>>>>> main;

        public PromoImage(
            string name,
            Cancellable<Future<Either<Cancelled, Either<WWWError, Texture2D>>>> thumbnail,
            LazyVal<Cancellable<Future<Either<Cancelled, Either<WWWError, Texture2D>>>>> main
        ) {
            this.name = name;
            this.thumbnail = thumbnail;
            this.main = main;
        }

        /// <summary>
        /// The thumbnail fetch starts immediately; the main fetch is wrapped in lazy so it begins
        /// only when main.strict is first read.
        /// </summary>
        public PromoImage(string name, PromoImageUrls urls) : this(
            name,
            PromoImageFetcher.fetch(urls.thumbnail), lazy(() => PromoImageFetcher.fetch(urls.main))
        ) { }

        public void Dispose() {
            dispose("thumbnail", thumbnail);
            // Checking isCompleted avoids reading strict, which would start a main download only
            // to release it.
            if (main.isCompleted) dispose("main", main.strict);
        }

        void dispose(
            string name,
            Cancellable<Future<Either<Cancelled, Either<WWWError, Texture2D>>>> c
        ) {
            // This is a mess of trying to figure out whether to dispose or cancel.
            var logO = Option<Act<string>>.None;
            if (Log.d.isDebug()) {
                var log = Log.@default.withScope(
                    $"{nameof(PromoImage)}#{nameof(dispose)}({this.name}.{name})"
                );
                logO = some(new Act<string>(s => log.debug(s)));
            }
            foreach (var l in logO) l("Trying to cancel");
            // When cancel returns false, the download is treated as already finished, so its
            // result is checked for a texture.
            if (c.cancel()) {
                foreach (var l in logO) l("Cancelled");
            }
            else {
                foreach (var l in logO) l("Can't cancel, trying to dispose");
                // Unwraps the completed value through both Either right sides; a cancellation, a
                // download error or an unfinished future yields nothing to destroy.
                foreach (var texture in c.value.value.flatMap(
                    _ => _.rightValue.flatMap(__ => __.rightValue)
                )) {
                    foreach (var l in logO) l($"Disposing of {texture}");
                    UnityEngine.Object.Destroy(texture);
                }
            }
        }
    }
}
