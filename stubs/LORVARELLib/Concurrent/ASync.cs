// Stand-in for the maker's library (com.beltelor.LORVARELLib.Concurrent): coroutines and delays run on the engine's
// frames, by a hidden object kept across scenes unless a behaviour of the caller's is given.
using System;
using System.Collections;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Data;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Concurrent {
  // Which clock a delay follows.
  public enum TimeScale { Unity, Realtime, UnscaledTime, UnscaledInEditor, Time = Unity, Normal = Unity }

  public static class TimeScaleExts {
    public static float now(this TimeScale ts) =>
      ts == TimeScale.Unity ? UnityEngine.Time.time : UnityEngine.Time.unscaledTime;
  }

  public interface Coroutine : IDisposable {
    bool finished { get; }
    void stop();
    // Runs f when the coroutine finishes or is stopped (at once if it already has).
    void onFinish(Action f);
  }

  // A coroutine that runs on the given behaviour.
  public sealed class UnityCoroutine : Coroutine {
    readonly MonoBehaviour behaviour;
    readonly UnityEngine.Coroutine coroutine;
    List<Action> listeners = new List<Action>();
    public bool finished { get; private set; }

    public UnityCoroutine(MonoBehaviour behaviour, IEnumerator enumerator) {
      this.behaviour = behaviour;
      coroutine = behaviour.StartCoroutine(run(enumerator));
    }

    IEnumerator run(IEnumerator enumerator) {
      yield return enumerator;
      finish();
    }

    void finish() {
      if (finished) return;
      finished = true;
      var ls = listeners;
      listeners = null;
      foreach (var l in ls) l();
    }

    public void onFinish(Action f) { if (finished) f(); else listeners.Add(f); }

    public void stop() {
      if (finished) return;
      if (behaviour && coroutine != null) behaviour.StopCoroutine(coroutine);
      finish();
    }

    public void Dispose() => stop();
  }

  public static class ASync {
    sealed class ASyncBehaviour : MonoBehaviour { }
    static ASyncBehaviour _behaviour;

    static MonoBehaviour behaviour { get {
      if (!_behaviour) {
        var go = new GameObject("ASync coroutine helper");
        UnityEngine.Object.DontDestroyOnLoad(go);
        _behaviour = go.AddComponent<ASyncBehaviour>();
      }
      return _behaviour;
    } }

    public static Coroutine StartCoroutine(IEnumerator coroutine) => new UnityCoroutine(behaviour, coroutine);
    public static Coroutine StartCoroutine(MonoBehaviour behaviour, IEnumerator coroutine) =>
      new UnityCoroutine(behaviour ? behaviour : ASync.behaviour, coroutine);

    public static Coroutine WithDelay(
      float seconds, Action act, MonoBehaviour behaviour = null, TimeScale timeScale = TimeScale.Unity
    ) => StartCoroutine(behaviour, waitThen(seconds, act, timeScale));
    public static Coroutine WithDelay(
      Duration duration, Action act, MonoBehaviour behaviour = null, TimeScale timeScale = TimeScale.Unity
    ) => WithDelay(duration.seconds, act, behaviour, timeScale);

    static IEnumerator waitThen(float seconds, Action act, TimeScale timeScale) {
      var until = timeScale.now() + seconds;
      while (timeScale.now() < until) yield return null;
      act();
    }

    // Runs act after the delay, counted in fixed updates; not if the object is gone by then.
    public static Coroutine WithDelayFixedUpdate(this GameObject go, float seconds, Action act) =>
      StartCoroutine(waitFixed(go, seconds, act));
    public static Coroutine WithDelayFixedUpdate(this GameObject go, Duration duration, Action act) =>
      WithDelayFixedUpdate(go, duration.seconds, act);

    static IEnumerator waitFixed(GameObject go, float seconds, Action act) {
      var until = UnityEngine.Time.fixedTime + seconds;
      while (UnityEngine.Time.fixedTime < until) yield return new WaitForFixedUpdate();
      if (go) act();
    }

    public static Coroutine NextFrame(Action act) => NextFrame(null, act);
    public static Coroutine NextFrame(this MonoBehaviour behaviour, Action act) => StartCoroutine(behaviour, nextFrame(act));
    static IEnumerator nextFrame(Action act) {
      yield return null;
      act();
    }

    // Runs the coroutine, then act.
    public static IEnumerator afterThis(this IEnumerator coroutine, Action act) {
      yield return coroutine;
      act();
    }

    // Calls f each frame, from the next one, while it returns true.
    public static Coroutine EveryFrame(Fn<bool> f) => EveryFrame((MonoBehaviour) null, f);
    public static Coroutine EveryFrame(MonoBehaviour behaviour, Fn<bool> f) => StartCoroutine(behaviour, everyFrame(f));
    // On the object: it stops when the object goes.
    public static Coroutine EveryFrame(GameObject go, Fn<bool> f) {
      var b = go.GetComponent<ASyncBehaviour>();
      return EveryFrame(b ? b : go.AddComponent<ASyncBehaviour>(), f);
    }
    static IEnumerator everyFrame(Fn<bool> f) {
      do yield return null; while (f());
    }

    // Calls f every given seconds while it returns true.
    public static Coroutine EveryXSeconds(float seconds, Fn<bool> f) => EveryXSeconds(seconds, null, f);
    public static Coroutine EveryXSeconds(float seconds, MonoBehaviour behaviour, Fn<bool> f) =>
      StartCoroutine(behaviour, everyXSeconds(seconds, f));
    static IEnumerator everyXSeconds(float seconds, Fn<bool> f) {
      do yield return new WaitForSeconds(seconds); while (f());
    }
  }

  // Runs a delayed action on a clock and on a behaviour's frames.
  public interface ITimeContext {
    void after(Duration duration, Action act);
  }

  public sealed class TimeContext : ITimeContext {
    public static readonly TimeContext playMode = new TimeContext(TimeScale.Unity, null);
    public static readonly TimeContext unscaledTime = new TimeContext(TimeScale.UnscaledTime, null);

    readonly TimeScale timeScale;
    readonly MonoBehaviour behaviour;
    TimeContext(TimeScale timeScale, MonoBehaviour behaviour) { this.timeScale = timeScale; this.behaviour = behaviour; }

    public TimeContext withBehaviour(MonoBehaviour behaviour) => new TimeContext(timeScale, behaviour);
    public void after(Duration duration, Action act) => ASync.WithDelay(duration, act, behaviour, timeScale);
  }

  // The fraction of the duration passed, once a frame, ending with 1.
  public sealed class CoroutineInterval : IEnumerable<Percentage> {
    readonly Duration duration;
    readonly TimeScale timeScale;
    public CoroutineInterval(Duration duration, TimeScale timeScale = TimeScale.Unity) {
      this.duration = duration;
      this.timeScale = timeScale;
    }

    public IEnumerator<Percentage> GetEnumerator() {
      var start = timeScale.now();
      var total = duration.seconds;
      float passed;
      while ((passed = timeScale.now() - start) < total) yield return new Percentage(passed / total);
      yield return new Percentage(1);
    }
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
