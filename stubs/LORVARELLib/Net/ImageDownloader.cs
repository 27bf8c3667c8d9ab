// Stand-in for the maker's library (com.beltelor.LORVARELLib.Net): images downloaded by url through the engine's web request (no network here, so each ends in an error).
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Net {
  public class ImageDownloader {
    public static readonly ImageDownloader instance = new ImageDownloader();
    readonly Dictionary<string, Future<Either<WWWError, Image>>> loaded = new Dictionary<string, Future<Either<WWWError, Image>>>();

    public class Image {
      public readonly Texture2D value;
      public Image(Texture2D value) { this.value = value; }
    }

    public class Download {
      public readonly Future<Either<WWWError, Image>> future;
      public Download(Future<Either<WWWError, Image>> future) { this.future = future; }
    }

    // A url loaded before is not downloaded again unless ignoreCache.
    public Download loadImage(Url url, bool ignoreCache) {
      if (ignoreCache || !loaded.TryGetValue(url.url, out var f)) {
        f = new WWW(url.url).toFuture().asTexture().asNonCancellable().map(e => e.mapRight(t => new Image(t)));
        loaded[url.url] = f;
      }
      return new Download(f);
    }
  }
}
