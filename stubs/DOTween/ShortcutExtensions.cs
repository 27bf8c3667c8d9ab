// Stand-in for DOTween (DG.Tweening): the DO* shortcuts that tween engine objects.
using System;
using System.Linq;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening {
  public static class ShortcutExtensions {
    static Tweener on<T>(object target, DOGetter<T> get, DOSetter<T> set, T end, float duration, Func<T, T, float, T> lerp) {
      var t = TweenManager.to(get, set, end, duration, lerp);
      t.target = target;
      return t;
    }

    static Tweener v3(object target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 end, float duration, bool snapping = false) {
      var t = TweenManager.to(get, set, end, duration, (a, b, f) => snap(a + (b - a) * f, snapping));
      t.target = target;
      t.add = (a, b) => a + b;
      return t;
    }

    static Tweener f1(object target, DOGetter<float> get, DOSetter<float> set, float end, float duration, bool snapping = false) {
      var t = TweenManager.to(get, set, end, duration, (a, b, f) => snapping ? Mathf.Round(a + (b - a) * f) : a + (b - a) * f);
      t.target = target;
      t.add = (a, b) => a + b;
      return t;
    }

    static Vector3 snap(Vector3 v, bool s) => s ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
    static Color lerp(Color a, Color b, float f) =>
      new Color(a.r + (b.r - a.r) * f, a.g + (b.g - a.g) * f, a.b + (b.b - a.b) * f, a.a + (b.a - a.a) * f);
    static Color alpha(Color c, float a) => new Color(c.r, c.g, c.b, a);

    public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

    public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
      v3(target, () => target.position, v => target.position = v, endValue, duration, snapping);

    public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
      v3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);

    public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
      f1(target, () => target.localPosition.y, y => {
        var p = target.localPosition;
        target.localPosition = new Vector3(p.x, y, p.z);
      }, endValue, duration, snapping);

    public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
      v3(target, () => target.localScale, v => target.localScale = v, endValue, duration);

    public static Tweener DOScale(this Transform target, float endValue, float duration) =>
      target.DOScale(new Vector3(endValue, endValue, endValue), duration);

    public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
      euler(target, () => target.rotation, q => target.rotation = q, endValue, duration, mode);

    public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) =>
      euler(target, () => target.localRotation, q => target.localRotation = q, endValue, duration, mode);

    static Tweener euler(Transform target, DOGetter<Quaternion> get, DOSetter<Quaternion> set, Vector3 end, float duration, RotateMode mode) {
      TweenerCore<Quaternion, Vector3, NoOptions> t = null;
      t = new TweenerCore<Quaternion, Vector3, NoOptions>(get, set, end, duration) {
        target = target, read = q => q.eulerAngles, add = (a, b) => a + b,
        lerp = (a, b, f) => {
          var d = b - a;
          // Only Fast wraps each axis to the shorter turn. The other modes all tween the plain
          // Euler difference to an absolute end, so WorldAxisAdd and LocalAxisAdd don't add the
          // rotation around world or local axes as DOTween does.
          if (mode == RotateMode.Fast && !t.isRelative) d = new Vector3(wrap(d.x), wrap(d.y), wrap(d.z));
          return Quaternion.Euler(a + d * f);
        }
      };
      return t;
    }

    static float wrap(float d) {
      d %= 360;
      return d > 180 ? d - 360 : d < -180 ? d + 360 : d;
    }

    public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration) =>
      on(target, () => target.rotation, q => target.rotation = q, endValue, duration, (a, b, f) => Quaternion.Slerp(a, b, f));

    public static Tweener DOShakeRotation(
      this Transform target, float duration, float strength = 90, int vibrato = 10, float randomness = 90, bool fadeOut = true
    ) {
      // Swings through vibrato offsets of decreasing size, ending back at the start rotation.
      Vector3 offset(int n) {
        if (n <= 0 || n >= vibrato) return Vector3.zero;
        // The offsets follow one fixed pattern along a single diagonal axis, scaled by a
        // sine-based factor, so shakes with the same arguments are always identical; DOTween
        // shakes in random directions.
        var r = 1 - randomness / 180 * (float) Math.Abs(Math.Sin(n * 12.9898) % 1);
        return new Vector3(1, 1, 1) * (strength * r * (n % 2 == 0 ? 1 : -1));
      }
      return on(target, () => target.localRotation, q => target.localRotation = q, Quaternion.identity, duration, (a, b, f) => {
        var k = f * vibrato;
        var i = (int) k;
        var o = offset(i) + (offset(i + 1) - offset(i)) * (k - i);
        return a * Quaternion.Euler(o * (fadeOut ? 1 - f : 1));
      });
    }

    /// <summary>
    /// pathMode, resolution and gizmoColor are ignored, and the orientation in plugOptions is never
    /// applied; DOTween uses them to orient the target along the path and to sample and draw it.
    /// </summary>
    public static TweenerCore<Vector3, Vector3[], PathOptions> DOLocalPath(
      this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
      PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null
    ) {
      TweenerCore<Vector3, Vector3[], PathOptions> t = null;
      t = new TweenerCore<Vector3, Vector3[], PathOptions>(() => target.localPosition, v => target.localPosition = v, path, duration) {
        target = target, read = v => new[] { v },
        lerp = (a, b, f) => {
          var pts = a.Concat(b);
          if (t.plugOptions.isClosedPath) pts = pts.Concat(a);
          return pathPoint(pts.ToArray(), f, pathType == PathType.CatmullRom);
        }
      };
      return t;
    }

    // The point at fraction f of the path's length, through straight segments or a Catmull-Rom curve.
    static Vector3 pathPoint(Vector3[] p, float f, bool curve) {
      if (p.Length == 1) return p[0];
      var lengths = new float[p.Length - 1];
      float total = 0;
      for (var i = 0; i < lengths.Length; i++) total += lengths[i] = (p[i + 1] - p[i]).magnitude;
      var d = f * total;
      var s = 0;
      while (s < lengths.Length - 1 && d > lengths[s]) d -= lengths[s++];
      var u = lengths[s] > 0 ? d / lengths[s] : 1;
      Vector3 p1 = p[s], p2 = p[s + 1];
      if (!curve) return p1 + (p2 - p1) * u;
      Vector3 p0 = s > 0 ? p[s - 1] : p1, p3 = s + 2 < p.Length ? p[s + 2] : p2;
      return (p1 * 2 + (p2 - p0) * u + (p0 * 2 - p1 * 5 + p2 * 4 - p3) * (u * u) + (p1 * 3 - p0 - p2 * 3 + p3) * (u * u * u)) * 0.5f;
    }

    public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
      on(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration, (a, b, f) => {
        var v = a + (b - a) * f;
        return snapping ? new Vector2(Mathf.Round(v.x), Mathf.Round(v.y)) : v;
      });

    public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) =>
      f1(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y),
        endValue, duration, snapping);

    public static Tweener DOColor(this Graphic target, Color endValue, float duration) =>
      color(target, () => target.color, c => target.color = c, endValue, duration);

    internal static Tweener color(object target, DOGetter<Color> get, DOSetter<Color> set, Color endValue, float duration) =>
      on(target, get, set, endValue, duration, lerp);

    public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
      fade(target, () => target.color, c => target.color = c, endValue, duration);

    public static Tweener DOFade(this Material target, float endValue, float duration) =>
      fade(target, () => target.color, c => target.color = c, endValue, duration);

    // Tweens only the alpha; the colour's other channels stay as they are at each step.
    internal static Tweener fade(object target, DOGetter<Color> get, DOSetter<Color> set, float endValue, float duration) =>
      on(target, get, set, alpha(Color.clear, endValue), duration, (a, b, f) => alpha(get(), a.a + (b.a - a.a) * f));
  }
}
