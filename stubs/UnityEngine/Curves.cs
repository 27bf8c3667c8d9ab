// Stand-in for the Unity engine (UnityEngine): LayerMask, AnimationCurve, Keyframe, Gradient.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  [Serializable] public struct LayerMask {
    [SerializeField] int m_Mask;
    public int value { get => m_Mask; set => m_Mask = value; }
    public static implicit operator int(LayerMask m) => m.m_Mask;
    public static implicit operator LayerMask(int v) => new LayerMask { m_Mask = v };
  }

  [Serializable] public struct Keyframe {
    [SerializeField] internal float m_Time, m_Value, m_InTangent, m_OutTangent;
    public Keyframe(float time, float value, float inTangent = 0, float outTangent = 0) { m_Time = time; m_Value = value; m_InTangent = inTangent; m_OutTangent = outTangent; }
    public float time { get => m_Time; set => m_Time = value; }
    public float value { get => m_Value; set => m_Value = value; }
  }

  [Serializable] public class AnimationCurve {
    [SerializeField] Keyframe[] m_Curve;
    /// <summary>An empty curve (no keys; it evaluates to 0), as a scene holds one nobody edited.</summary>
    public AnimationCurve() : this(new Keyframe[0]) { }
    public AnimationCurve(params Keyframe[] keys) { m_Curve = keys.OrderBy(k => k.time).ToArray(); }
    public Keyframe[] keys { get => m_Curve.ToArray(); set => m_Curve = value.OrderBy(k => k.time).ToArray(); }
    public static AnimationCurve EaseInOut(float t0, float v0, float t1, float v1) => new AnimationCurve(new Keyframe(t0, v0), new Keyframe(t1, v1));
    public float Evaluate(float t) {
      var k = m_Curve;
      if (k.Length == 0) return 0;
      // Outside the keys the end value is always held, as Unity does with its default clamp wrap
      // mode; no other wrap mode exists here.
      if (t <= k[0].time) return k[0].value;
      if (t >= k[k.Length - 1].time) return k[k.Length - 1].value;
      int i = 1; while (k[i].time < t) i++;
      Keyframe a = k[i - 1], b = k[i];
      float dt = b.time - a.time, u = (t - a.time) / dt, u2 = u * u, u3 = u2 * u;
      return (2 * u3 - 3 * u2 + 1) * a.value + (u3 - 2 * u2 + u) * dt * a.m_OutTangent
        + (-2 * u3 + 3 * u2) * b.value + (u3 - u2) * dt * b.m_InTangent;
    }
  }

  [Serializable] public struct GradientColorKey {
    public Color color; public float time;
    public GradientColorKey(Color col, float time) { color = col; this.time = time; }
  }
  [Serializable] public struct GradientAlphaKey {
    public float alpha, time;
    public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
  }

  [Serializable] public class Gradient {
    [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0), new GradientColorKey(Color.white, 1) };
    [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 1) };
    public GradientColorKey[] colorKeys { get => m_ColorKeys.ToArray(); set => m_ColorKeys = value.OrderBy(k => k.time).ToArray(); }
    static T at<T>(IList<(float t, T v)> keys, float t, Func<T, T, float, T> lerp) {
      if (t <= keys[0].t) return keys[0].v;
      for (int i = 1; i < keys.Count; i++)
        if (t <= keys[i].t) return lerp(keys[i - 1].v, keys[i].v, (t - keys[i - 1].t) / (keys[i].t - keys[i - 1].t));
      return keys[keys.Count - 1].v;
    }
    /// <summary>
    /// Blends linearly between keys only; Unity's Gradient also has a fixed mode, and its alphaKeys
    /// property and SetKeys method are absent here.
    /// </summary>
    public Color Evaluate(float time) {
      var c = at(m_ColorKeys.Select(k => (k.time, k.color)).ToList(), time, Color.LerpUnclamped);
      c.a = at(m_AlphaKeys.Select(k => (k.time, k.alpha)).ToList(), time, Mathf.LerpUnclamped);
      return c;
    }
  }
}
