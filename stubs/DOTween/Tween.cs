// Stand-in for DOTween (DG.Tweening): tweens, tweeners and sequences that play over the engine's frames.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Core.Enums;

namespace DG.Tweening {
  public delegate void TweenCallback();

  /// <summary>
  /// Unlike DOTween's Tween, this class has no id and no timeScale, so tweens are found only by
  /// target and advance by exactly the frame delta they are given.
  /// </summary>
  public abstract class Tween {
    public bool isBackwards;
    public object target;
    /// <summary>
    /// These three are the only callbacks here; DOTween tweens also call back on update, play,
    /// pause, rewind and each completed loop.
    /// </summary>
    public TweenCallback onComplete, onStart, onKill;
    internal float delay, elapsedDelay, duration, full;
    internal int loops = 1;
    internal LoopType loopType;
    internal Ease ease = Ease.OutQuad;
    internal bool autoKill = true, isRelative, active = true, isPlaying = true, isComplete, startupDone, started;
    internal UpdateType updateType;
    internal bool independent;
    internal Sequence parent;

    protected Tween() { TweenManager.add(this); }

    internal float total => loops < 0 ? float.PositiveInfinity : duration * loops;
    internal float span => duration * Math.Max(loops, 1);
    internal float fullDuration => delay + span;

    internal virtual void startup() { startupDone = true; }
    // Puts the tween at a position inside one loop (0..duration), knowing which loop it is.
    internal abstract void apply(float pos, int loop, bool callbacks);

    internal void update(float dt) {
      if (!active || !isPlaying) return;
      if (!isBackwards && elapsedDelay < delay) {
        elapsedDelay += dt;
        if (elapsedDelay < delay) return;
        dt = elapsedDelay - delay;
        elapsedDelay = delay;
      }
      goTo(full + (isBackwards ? -dt : dt), UpdateMode.Update);
    }

    internal void goTo(float to, UpdateMode mode) {
      var callbacks = mode == UpdateMode.Update;
      if (!startupDone) startup();
      if (!started && callbacks) { started = true; onStart?.Invoke(); }
      to = Math.Max(0, Math.Min(to, total));
      int loop = 0, targetLoop = 0;
      if (duration > 0) {
        var last = loops < 0 ? int.MaxValue : Math.Max(loops - 1, 0);
        loop = (int) Math.Min(full / duration, last);
        targetLoop = (int) Math.Min(to / duration, last);
      }
      while (loop < targetLoop) {
        apply(duration, loop, callbacks);
        loop++;
        if (loopType != LoopType.Yoyo) apply(0, loop, false);
      }
      while (loop > targetLoop) {
        apply(0, loop, callbacks);
        loop--;
        if (loopType != LoopType.Yoyo) apply(duration, loop, false);
      }
      apply(Math.Min(to - loop * duration, duration), loop, callbacks);
      full = to;
      if (to >= total && !isComplete) {
        isComplete = true;
        if (parent == null) isPlaying = false;
        if (callbacks) onComplete?.Invoke();
        if (autoKill && parent == null) kill();
      } else if (to < total) {
        isComplete = false;
        if (to <= 0 && isBackwards && parent == null) isPlaying = false;
      }
    }

    internal void rewind(bool includeDelay) {
      if (!active) return;
      if (startupDone) goTo(0, UpdateMode.Goto);
      full = 0;
      isComplete = false;
      isPlaying = false;
      if (includeDelay) elapsedDelay = 0;
    }

    internal void kill() {
      if (!active) return;
      active = false;
      isPlaying = false;
      onKill?.Invoke();
    }

    // The eased fraction of a loop position, yoyo loops running back.
    internal float eased(float pos, int loop) {
      var t = duration > 0 ? pos / duration : 1;
      if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
      return EaseManager.evaluate(ease, t);
    }
  }

  public abstract class Tweener : Tween {
    public abstract Tweener ChangeStartValue(object newStartValue, float newDuration = -1);
    internal abstract void makeFrom();
  }

  public sealed class Sequence : Tween {
    class Item { public float start; public Tween tween; public TweenCallback callback; }
    readonly List<Item> items = new List<Item>();
    float lastStart, at = -1;

    internal Sequence() { ease = Ease.Linear; }

    Sequence add(float time, Tween t, TweenCallback cb) {
      if (t != null) {
        TweenManager.remove(t);
        t.parent = this;
        t.isPlaying = false;
        if (t.loops < 0) t.loops = 1;
      }
      var item = new Item { start = time + (t?.delay ?? 0), tween = t, callback = cb };
      var i = items.Count;
      while (i > 0 && items[i - 1].start > item.start) i--;
      items.Insert(i, item);
      if (t != null) lastStart = time;
      duration = Math.Max(duration, time + (t?.fullDuration ?? 0));
      return this;
    }

    public Sequence Append(Tween t) => add(duration, t, null);
    public Sequence Join(Tween t) => add(lastStart, t, null);
    public Sequence Insert(float atPosition, Tween t) => add(atPosition, t, null);
    public Sequence AppendInterval(float interval) { duration += interval; return this; }
    public Sequence AppendCallback(TweenCallback callback) => add(duration, null, callback);
    public Sequence InsertCallback(float atPosition, TweenCallback callback) => add(atPosition, null, callback);
    public Sequence PrependCallback(TweenCallback callback) {
      items.Insert(0, new Item { callback = callback });
      return this;
    }

    internal override void apply(float pos, int loop, bool callbacks) {
      var to = duration * eased(pos, loop);
      var from = at;
      if (to == from) return;
      at = to;
      if (to > from) {
        foreach (var i in items.ToArray()) {
          if (i.start > to) continue;
          if (i.tween == null) { if (callbacks && i.start > from) i.callback?.Invoke(); }
          else if (i.start + i.tween.span > from) i.tween.goTo(Math.Min(to - i.start, i.tween.total), callbacks ? UpdateMode.Update : UpdateMode.Goto);
        }
      } else {
        for (var n = items.Count - 1; n >= 0; n--) {
          var i = items[n];
          if (i.start >= from) continue;
          if (i.tween == null) { if (callbacks && i.start > to) i.callback?.Invoke(); }
          else if (i.start + i.tween.span > to && i.tween.startupDone) i.tween.goTo(Math.Max(0, to - i.start), callbacks ? UpdateMode.Update : UpdateMode.Goto);
        }
      }
      if (to <= 0 && !callbacks) at = -1;
    }
  }
}

namespace DG.Tweening.Core.Enums {
  // How a tween is moved: by playing (callbacks fire) or by a jump (they don't).
  public enum UpdateMode { Update, Goto }
}
