// Stand-in for the maker's library (com.beltelor.LORVARELLib.Utilities): init timing, time scale multipliers,
// graphic styles and the object validation hook.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using com.beltelor.LORVARELLib.Components.gradient;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;
using UnityEngine.UI;

namespace com.beltelor.LORVARELLib.Utilities {
  // Measures the stages of initialization.
  public interface ITiming {
    void openScope(string name);
    void closeScope();
    void scopeIteration();
    IDisposable frameScope(string name);
  }

  // Logs how long each scope took, and how many iterations it counted, at debug level.
  public sealed class Timing : ITiming {
    readonly ILog log;
    readonly Stack<(string name, Stopwatch sw, int[] iterations)> scopes = new Stack<(string, Stopwatch, int[])>();
    public Timing(ILog log) { this.log = log; }

    public void openScope(string name) => scopes.Push((name, Stopwatch.StartNew(), new int[1]));
    public void scopeIteration() { if (scopes.Count > 0) scopes.Peek().iterations[0]++; }
    public void closeScope() {
      if (scopes.Count == 0) return;
      var (name, sw, it) = scopes.Pop();
      if (log.isDebug()) log.debug($"[Timing] {name}: {sw.ElapsedMilliseconds}ms, {it[0]} iterations");
    }
    public IDisposable frameScope(string name) {
      openScope(name);
      return new Subscription(closeScope);
    }
  }

  // Measures the frames' work between its creation and Dispose; the colour marks it in a profiler.
  public sealed class FrameTimingScope : IDisposable {
    readonly Stopwatch sw = Stopwatch.StartNew();
    readonly Color color;
    public FrameTimingScope(Color color) { this.color = color; }
    public void Dispose() {
      if (Log.d.isDebug()) Log.d.debug($"[FrameTimingScope {color}] {sw.ElapsedMilliseconds}ms");
    }
  }

  // Measures the work in its using block.
  public sealed class ProfiledScope : IDisposable {
    readonly Stopwatch sw = Stopwatch.StartNew();
    readonly string name;
    public ProfiledScope(string name) { this.name = name; }
    public void Dispose() {
      if (Log.d.isVerbose()) Log.d.verbose($"[ProfiledScope {name}] {sw.ElapsedMilliseconds}ms");
    }
  }

  // While active, multiplies the engine's time scale by its multiplier.
  public sealed class TimeScaleMultiplier {
    static readonly List<TimeScaleMultiplier> actives = new List<TimeScaleMultiplier>();
    public readonly float multiplier;
    bool _active;

    // A new start, as a new process, begins with none active.
    static TimeScaleMultiplier() { Host.onReset += actives.Clear; }
    TimeScaleMultiplier(float multiplier) { this.multiplier = multiplier; }
    public static TimeScaleMultiplier a(float multiplier, bool active = true) =>
      new TimeScaleMultiplier(multiplier) { active = active };

    public bool active {
      get => _active;
      set {
        if (_active == value) return;
        _active = value;
        if (value) actives.Add(this); else actives.Remove(this);
        var scale = 1f;
        foreach (var m in actives) scale *= m.multiplier;
        Time.timeScale = scale;
      }
    }
  }

  // Colours for a UI graphic: its own, its gradient's and its outline's.
  [Serializable] public class GraphicStyle {
    public Color graphicColor = Color.white, gradientColor = Color.white, outlineColor = Color.black;

    public void applyStyle(Graphic graphic) {
      graphic.color = graphicColor;
      var gradient = graphic.GetComponent<GradientMultiply>();
      if (gradient) {
        gradient.topColor = graphicColor;
        gradient.bottomColor = gradientColor;
      }
      foreach (var outline in graphic.GetComponents<Outline>()) outline.effectColor = outlineColor;
    }
  }

  // An object that checks itself when validated, reporting what is wrong.
  public interface OnObjectValidate {
    IEnumerable<ErrorMsg> onObjectValidate(UnityEngine.Object containingComponent);
  }
}

