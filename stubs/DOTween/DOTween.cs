// Stand-in for DOTween (DG.Tweening): the DOTween entry point and the manager that advances tweens each frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening {
  public static class DOTween {
    public static Sequence Sequence() => new Sequence();

    /// <summary>
    /// Only float and Vector2 overloads of To exist here; DOTween also has To for Vector3, Color,
    /// Quaternion and other value types.
    /// </summary>
    public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
      TweenManager.to(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);

    public static Tweener To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) =>
      TweenManager.to(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);

    /// <summary>
    /// Tweens are matched only by their target, because these tweens carry no id; DOTween also
    /// kills tweens whose id, set with SetId, equals the argument.
    /// </summary>
    public static int Kill(object targetOrId, bool complete = false) {
      var n = 0;
      foreach (var t in TweenManager.tweens.ToArray())
        if (t.active && Equals(t.target, targetOrId)) { t.Kill(complete); n++; }
      return n;
    }
  }
}

namespace DG.Tweening.Core {
  static class TweenManager {
    internal static readonly List<Tween> tweens = new List<Tween>();
    static bool hooked;

    internal static void add(Tween t) {
      tweens.Add(t);
      if (hooked) return;
      hooked = true;
      Host.onUpdate += () => update(UpdateType.Normal, Time.deltaTime, Time.unscaledDeltaTime);
      Host.onLateUpdate += () => update(UpdateType.Late, Time.deltaTime, Time.unscaledDeltaTime);
      Host.onFixedUpdate += () => update(UpdateType.Fixed, Time.fixedDeltaTime, Time.fixedDeltaTime);
      Host.onReset += tweens.Clear;
    }

    internal static void remove(Tween t) => tweens.Remove(t);

    internal static TweenerCore<T, T, NoOptions> to<T>(
      DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp
    ) => new TweenerCore<T, T, NoOptions>(getter, setter, endValue, duration) { read = v => v, lerp = lerp };

    internal static void update(UpdateType type, float dt, float unscaledDt) {
      foreach (var t in tweens.ToArray()) {
        if (t.updateType != type || !t.active) continue;
        if (t.target is UnityEngine.Object o && o == null) { t.kill(); continue; }
        try { t.update(t.independent ? unscaledDt : dt); }
        catch (Exception e) {
          Debug.LogWarning("DOTween: a tween's target failed, the tween is killed: " + e.Message);
          t.kill();
        }
      }
      tweens.RemoveAll(t => !t.active);
    }
  }
}
