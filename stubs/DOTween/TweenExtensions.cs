// Stand-in for DOTween (DG.Tweening): the settings and controls called on tweens.
using DG.Tweening.Core.Enums;
using UnityEngine;

namespace DG.Tweening {
  public static class TweenSettingsExtensions {
    /// <summary>
    /// Only the ease type can be set; DOTween also has SetEase overloads that take an overshoot, an
    /// amplitude and period, or an AnimationCurve.
    /// </summary>
    public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
    public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
    public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween { t.isRelative = isRelative; return t; }
    public static T SetAutoKill<T>(this T t, bool autoKill = true) where T : Tween { t.autoKill = autoKill; return t; }
    public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween => t.SetUpdate(t.updateType, isIndependentUpdate);

    public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween {
      t.updateType = updateType;
      t.independent = isIndependentUpdate;
      return t;
    }

    public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween {
      t.loops = loops == 0 ? 1 : loops;
      t.loopType = loopType;
      return t;
    }

    public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }
    public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { t.onKill = action; return t; }
    public static T From<T>(this T t) where T : Tweener { t.makeFrom(); return t; }
  }

  public static class TweenExtensions {
    public static T Play<T>(this T t) where T : Tween { t.isPlaying = t.active && !(t.isComplete && !t.isBackwards); return t; }
    public static T Pause<T>(this T t) where T : Tween { t.isPlaying = false; return t; }
    public static float Duration(this Tween t, bool includeLoops = true) => includeLoops ? t.total : t.duration;
    public static void Goto(this Tween t, float to, bool andPlay = false) { t.goTo(to, UpdateMode.Goto); t.isPlaying = andPlay; }
    public static void Rewind(this Tween t, bool includeDelay = true) { t.isBackwards = false; t.rewind(includeDelay); }
    public static void PlayForward(this Tween t) { t.isBackwards = false; t.Play(); }
    public static void PlayBackwards(this Tween t) { t.isBackwards = true; t.isPlaying = t.active; }

    public static void Restart(this Tween t, bool includeDelay = true) {
      t.Rewind(includeDelay);
      t.isPlaying = t.active;
    }

    public static void Complete(this Tween t) {
      if (t.active && !float.IsInfinity(t.total)) t.goTo(t.total, UpdateMode.Update);
    }

    public static void Kill(this Tween t, bool complete = false) {
      if (complete) t.Complete();
      t.kill();
    }

    public static CustomYieldInstruction WaitForCompletion(this Tween t) => new WaitWhile(() => t.active && !t.isComplete);
  }
}
