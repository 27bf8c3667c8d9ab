// Stand-in for the maker's library (com.beltelor.LORVARELLib.Extensions): one-value sequences, taps, shuffled pairs, upcasts, guarded calls, pointer, texture and camera helpers.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELLib.Data;
using UnityEngine;
using UnityEngine.EventSystems;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class MiscExts {
    public static IEnumerable<A> Yield<A>(this A a) { yield return a; }
    // Runs f on a, then gives a back.
    public static A tap<A>(this A a, Action<A> f) { f(a); return a; }
    // The pairs' first and second parts each shuffled on their own, then paired again.
    public static ImmutableList<A> shuffleTuplePairs<A, B, C>(
      this ICollection<A> pairs, ref Rng rng, Func<A, B> first, Func<A, C> second, Func<B, C, A> pair
    ) {
      var bs = pairs.Select(first).ToList().takeRandomly(pairs.Count, ref rng);
      var cs = pairs.Select(second).ToList().takeRandomly(pairs.Count, ref rng);
      return bs.Zip(cs, pair).ToImmutableList();
    }
    // a as B, B told by an example value (default(B)).
    public static B upcast<A, B>(this A a, B example) where A : B => a;
    // f(a) while a is alive (not destroyed), else default.
    public static B optInvoke<A, B>(this A a, Func<A, B> f) where A : UnityEngine.Object => a ? f(a) : default;
    // Where the pointer is, in the rectangle's local space.
    public static Vector2 screenPointToLocalPointInRectangle(this PointerEventData data, RectTransform rt) {
      RectTransformUtility.ScreenPointToLocalPointInRectangle(rt, data.position, data.pressEventCamera, out var p);
      return p;
    }
  }

  public static class Texture2DExts {
    // Every format is supported: textures here hold their data and draw nothing.
    public static bool isSupported(TextureFormat f) => Enum.IsDefined(f);
    public static bool isSupported(RenderTextureFormat f) => Enum.IsDefined(f);
  }

  public static class CameraExts {
    // What the camera sees, rendered into a new texture of the given size.
    public static Texture2D textureFromCamera(
      this Camera camera, int width, int height, int depth, RenderTextureFormat rtFormat, TextureFormat format, bool mipChain
    ) {
      var rt = new RenderTexture(width, height, depth);
      var oldTarget = camera.targetTexture;
      var oldActive = RenderTexture.active;
      camera.targetTexture = rt;
      camera.Render();
      RenderTexture.active = rt;
      var texture = new Texture2D(width, height, format, mipChain);
      texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
      texture.Apply();
      camera.targetTexture = oldTarget;
      RenderTexture.active = oldActive;
      rt.Release();
      return texture;
    }
  }
}
