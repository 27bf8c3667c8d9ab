// Stand-in for the maker's library (com.beltelor.LORVARELLib.Tween.fun_tween): tweens that set values over time, played frame by frame by a TweenManager.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.beltelor.LORVARELLib.Tween.fun_tween {
  // Maps the fraction of time passed (0..1) to the fraction of the way travelled.
  public delegate float Ease(float t);

  public static class Eases {
    public static readonly Ease
      quadOut = t => t * (2 - t),
      quadInOut = t => t < .5f ? 2 * t * t : -1 + (4 - 2 * t) * t,
      sineIn = t => 1 - Mathf.Cos(t * Mathf.PI / 2),
      backOut = t => { const float s = 1.70158f; t -= 1; return t * t * ((s + 1) * t + s) + 1; },
      bounceOut = t => {
        if (t < 1 / 2.75f) return 7.5625f * t * t;
        if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + .75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + .9375f; }
        t -= 2.625f / 2.75f; return 7.5625f * t * t + .984375f;
      };
  }

  public delegate A TweenLerp<A>(A from, A to, float t);

  public static class TweenLerp {
    public static readonly TweenLerp<float> float_ = Mathf.LerpUnclamped;
    public static readonly TweenLerp<Vector2> vector2 = Vector2.LerpUnclamped;
    public static readonly TweenLerp<Vector3> vector3 = Vector3.LerpUnclamped;
    public static readonly TweenLerp<Color> color = Color.LerpUnclamped;

    public static Tween<A> tween<A>(TweenLerp<A> lerp, A from, A to, Ease ease, float duration) =>
      new Tween<A>(lerp, from, to, ease, duration);
  }

  // A value going from one point to another over a duration.
  public class Tween<A> {
    readonly TweenLerp<A> lerp;
    readonly A from, to;
    readonly Ease ease;
    public readonly float duration;

    public Tween(TweenLerp<A> lerp, A from, A to, Ease ease, float duration) {
      this.lerp = lerp; this.from = from; this.to = to; this.ease = ease; this.duration = duration;
    }

    public A eval(float time) => lerp(from, to, ease(duration <= 0 ? 1 : Mathf.Clamp01(time / duration)));
  }

  // A part of a tween timeline: told the time within it each frame.
  public interface ITweenSequenceElement {
    float duration { get; }
    void setRelativeTimePassed(float time, bool playingForwards);
  }

  public class TweenCallback : ITweenSequenceElement {
    public readonly struct Event {
      public readonly bool playingForwards;
      public Event(bool playingForwards) { this.playingForwards = playingForwards; }
    }

    readonly Act<Event> callback;
    float lastTime = float.NaN;
    bool lastForwards;
    public TweenCallback(Act<Event> callback) { this.callback = callback; }
    public float duration => 0;

    // Fires when playback is at time 0: on starting forwards, or on arriving there backwards.
    public void setRelativeTimePassed(float time, bool playingForwards) {
      var fire = time <= 0 && !(lastTime <= 0 && lastForwards == playingForwards);
      lastTime = time;
      lastForwards = playingForwards;
      if (fire) callback(new Event(playingForwards));
    }
  }

  public static class Tween {
    public static TweenCallback callback(Act<TweenCallback.Event> callback) => new TweenCallback(callback);
  }

  // Applies a tween's value to a target.
  public class Tweener<A, T> : ITweenSequenceElement {
    readonly Tween<A> tween;
    readonly T target;
    readonly Act<A, T> set;
    public Tweener(Tween<A> tween, T target, Act<A, T> set) { this.tween = tween; this.target = target; this.set = set; }
    public float duration => tween.duration;
    public void setRelativeTimePassed(float time, bool playingForwards) => set(tween.eval(time), target);
  }

  public static class Tweener {
    public static Tweener<A, T> a<A, T>(Tween<A> tween, T target, Act<A, T> set) => new Tweener<A, T>(tween, target, set);

    public static Tweener<Vector3, Transform> tweenScale(Transform t, Vector3 from, Vector3 to, Ease ease, float duration) =>
      a(TweenLerp.tween(TweenLerp.vector3, from, to, ease, duration), t, (v, tr) => tr.localScale = v);

    // From the current scale to the given one.
    public static Tweener<Vector3, Transform> tweenScaleRelative(this Transform t, Vector3 to, Ease ease, float duration) =>
      tweenScale(t, t.localScale, to, ease, duration);

    public static Tweener<Vector3, Transform> tweenScaleMultiply(Transform t, float multiplier, Ease ease, float duration) =>
      tweenScale(t, t.localScale, t.localScale * multiplier, ease, duration);

    // From the current anchored position to that position moved by the offset.
    public static Tweener<Vector2, RectTransform> tweenAnchoredPositionRelative(RectTransform t, Vector2 offset, Ease ease, float duration) =>
      a(TweenLerp.tween(TweenLerp.vector2, t.anchoredPosition, t.anchoredPosition + offset, ease, duration), t, (v, rt) => rt.anchoredPosition = v);

    public static Tweener<Color, Graphic> tweenColor(Graphic g, Color from, Color to, Ease ease, float duration) =>
      a(TweenLerp.tween(TweenLerp.color, from, to, ease, duration), g, (v, gr) => gr.color = v);
  }

  // Elements that all start at time 0.
  public class TweenSequence : ITweenSequenceElement {
    readonly ITweenSequenceElement[] elements;
    public float duration { get; }

    TweenSequence(ITweenSequenceElement[] elements) {
      this.elements = elements;
      foreach (var e in elements) duration = Math.Max(duration, e.duration);
    }

    public void setRelativeTimePassed(float time, bool playingForwards) {
      foreach (var e in elements) e.setRelativeTimePassed(Math.Min(time, e.duration), playingForwards);
    }

    public class Builder {
      readonly ITweenSequenceElement[] elements;
      public Builder(ITweenSequenceElement[] elements) { this.elements = elements; }
      public TweenSequence build() => new TweenSequence(elements);
    }

    public static Builder parallel(params ITweenSequenceElement[] elements) => new Builder(elements);
  }

  public enum TweenTime : byte { OnUpdate, OnUpdateUnscaled }

  // Plays a timeline over frames: forwards or backwards, with loops and a start delay.
  public class TweenManager {
    public readonly struct Loop {
      public enum Mode : byte { Normal, YoYo }
      // 0 means forever.
      public readonly uint times;
      public readonly Mode mode;
      public Loop(uint times, Mode mode) { this.times = times; this.mode = mode; }
      public static Loop single => new Loop(1, Mode.Normal);
      public static Loop singleYoYo => new Loop(2, Mode.YoYo);
      public static Loop foreverYoYo => new Loop(0, Mode.YoYo);
      public static Loop forever(Mode mode) => new Loop(0, mode);
    }

    public readonly ITweenSequenceElement timeline;
    readonly TweenTime time;
    readonly Loop loop;
    readonly float delay;
    float timePassed, delayLeft;
    bool forwards = true;
    uint iterations;

    public TweenManager(ITweenSequenceElement timeline, TweenTime time, Loop loop, float delay) {
      this.timeline = timeline; this.time = time; this.loop = loop; this.delay = delay;
    }

    public TweenManager play(bool forwards = true) {
      this.forwards = forwards;
      return playFrom(forwards ? 0 : timeline.duration);
    }

    public TweenManager play(float startTime) {
      forwards = true;
      return playFrom(startTime);
    }

    TweenManager playFrom(float t) {
      timePassed = Mathf.Clamp(t, 0, timeline.duration);
      iterations = 0;
      delayLeft = delay;
      timeline.setRelativeTimePassed(timePassed, forwards);
      resume();
      return this;
    }

    public void stop() => TweenManagerRunner.remove(this);
    public void resume() => TweenManagerRunner.add(this);

    internal void update() {
      var dt = time == TweenTime.OnUpdateUnscaled ? Time.unscaledDeltaTime : Time.deltaTime;
      if (delayLeft > 0) {
        delayLeft -= dt;
        if (delayLeft > 0) return;
        dt = -delayLeft;
      }
      var d = timeline.duration;
      var raw = timePassed + (forwards ? dt : -dt);
      timePassed = Mathf.Clamp(raw, 0, d);
      timeline.setRelativeTimePassed(timePassed, forwards);
      if (forwards ? raw < d : raw > 0) return;
      iterations++;
      if (loop.times != 0 && iterations >= loop.times) { stop(); return; }
      // The time past the end carries into the next loop.
      var over = Math.Min(forwards ? raw - d : -raw, d);
      if (loop.mode == Loop.Mode.YoYo) forwards = !forwards;
      timePassed = forwards ? over : d - over;
      timeline.setRelativeTimePassed(timePassed, forwards);
    }
  }

  public static class TweenManagerExts {
    public static TweenManager managed(this ITweenSequenceElement e, TweenTime time = TweenTime.OnUpdate, float delay = 0) =>
      new TweenManager(e, time, TweenManager.Loop.single, delay);
    public static TweenManager managed(this ITweenSequenceElement e, TweenManager.Loop loop, TweenTime time = TweenTime.OnUpdate, float delay = 0) =>
      new TweenManager(e, time, loop, delay);
  }

  // Updates the playing managers once a frame.
  public class TweenManagerRunner : MonoBehaviour {
    static TweenManagerRunner instance;
    readonly List<TweenManager> running = new List<TweenManager>();

    static TweenManagerRunner get() {
      if (!instance) {
        var go = new GameObject(nameof(TweenManagerRunner));
        DontDestroyOnLoad(go);
        instance = go.AddComponent<TweenManagerRunner>();
      }
      return instance;
    }

    internal static void add(TweenManager m) { var r = get().running; if (!r.Contains(m)) r.Add(m); }
    internal static void remove(TweenManager m) { if (instance) instance.running.Remove(m); }

    void Update() {
      foreach (var m in running.ToArray()) m.update();
    }
  }
}
