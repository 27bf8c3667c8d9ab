// Stand-in for the Unity engine (UnityEngine): Mathf, Rect, Bounds, Random.
using System;

namespace UnityEngine {
  public static class Mathf {
    public const float PI = (float)Math.PI, Deg2Rad = PI / 180, Rad2Deg = 180 / PI, Epsilon = float.Epsilon;
    public const float Infinity = float.PositiveInfinity, NegativeInfinity = float.NegativeInfinity;
    public static float Sin(float f) => (float)Math.Sin(f);
    public static float Cos(float f) => (float)Math.Cos(f);
    public static float Tan(float f) => (float)Math.Tan(f);
    public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
    public static float Sqrt(float f) => (float)Math.Sqrt(f);
    public static float Abs(float f) => Math.Abs(f);
    public static int Abs(int f) => Math.Abs(f);
    public static float Min(float a, float b) => a < b ? a : b;
    /// <summary>
    /// An empty array throws an IndexOutOfRangeException here when v[0] is read, while Unity's
    /// Mathf.Min returns 0 when given no values.
    /// </summary>
    public static float Min(params float[] v) { var m = v[0]; foreach (var x in v) m = Math.Min(m, x); return m; }
    public static int Min(int a, int b) => a < b ? a : b;
    public static float Max(float a, float b) => a > b ? a : b;
    /// <summary>
    /// An empty array throws here, while Unity's Mathf.Max returns 0 when given no values.
    /// </summary>
    public static float Max(params float[] v) { var m = v[0]; foreach (var x in v) m = Math.Max(m, x); return m; }
    public static int Max(int a, int b) => a > b ? a : b;
    /// <summary>
    /// An empty array throws here, while Unity's Mathf.Max returns 0 when given no values.
    /// </summary>
    public static int Max(params int[] v) { var m = v[0]; foreach (var x in v) m = Math.Max(m, x); return m; }
    public static float Pow(float f, float p) => (float)Math.Pow(f, p);
    public static float Log(float f) => (float)Math.Log(f);
    public static float Log(float f, float b) => (float)Math.Log(f, b);
    public static float Floor(float f) => (float)Math.Floor(f);
    public static float Round(float f) => (float)Math.Round(f, MidpointRounding.ToEven);
    public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    public static int FloorToInt(float f) => (int)Math.Floor(f);
    public static int RoundToInt(float f) => (int)Math.Round(f, MidpointRounding.ToEven);
    public static float Sign(float f) => f >= 0 ? 1 : -1;
    public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
    public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
    public static float Clamp01(float v) => Clamp(v, 0, 1);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float LerpUnclamped(float a, float b, float t) => a + (b - a) * t;
    public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0;
    public static float LerpAngle(float a, float b, float t) { var d = Repeat(b - a, 360); if (d > 180) d -= 360; return a + d * Clamp01(t); }
    public static float MoveTowards(float c, float target, float d) => Math.Abs(target - c) <= d ? target : c + Math.Sign(target - c) * d;
    public static float SmoothStep(float from, float to, float t) { t = Clamp01(t); t = -2 * t * t * t + 3 * t * t; return to * t + from * (1 - t); }
    public static float Repeat(float t, float length) => Clamp(t - Floor(t / length) * length, 0, length);
    public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), 1.1754944E-38f * 8);
    public static float SmoothDamp(float current, float target, ref float velocity, float smoothTime, float maxSpeed = Infinity) =>
      SmoothDamp(current, target, ref velocity, smoothTime, maxSpeed, Time.deltaTime);
    public static float SmoothDamp(float current, float target, ref float velocity, float smoothTime, float maxSpeed, float deltaTime) {
      smoothTime = Math.Max(0.0001f, smoothTime);
      float omega = 2 / smoothTime, x = omega * deltaTime, exp = 1 / (1 + x + 0.48f * x * x + 0.235f * x * x * x);
      float change = current - target, orig = target, maxChange = maxSpeed * smoothTime;
      change = Clamp(change, -maxChange, maxChange); target = current - change;
      float temp = (velocity + omega * change) * deltaTime;
      velocity = (velocity - omega * temp) * exp;
      float output = target + (change + temp) * exp;
      if (orig - current > 0 == output > orig) { output = orig; velocity = (output - orig) / deltaTime; }
      return output;
    }
    /// <summary>
    /// The result is clamped to 0..1, while Unity's PerlinNoise may return values slightly below 0
    /// or above 1.
    /// </summary>
    public static float PerlinNoise(float x, float y) {
      float fade(float t) => t * t * t * (t * (t * 6 - 15) + 10);
      float grad(int h, float dx, float dy) => ((h & 1) == 0 ? dx : -dx) + ((h & 2) == 0 ? dy : -dy);
      int hash(int i, int j) { var h = (uint)(i * 374761393 + j * 668265263); h = (h ^ (h >> 13)) * 1274126177; return (int)(h ^ (h >> 16)); }
      int xi = FloorToInt(x), yi = FloorToInt(y); float xf = x - xi, yf = y - yi, u = fade(xf), v = fade(yf);
      var a = LerpUnclamped(grad(hash(xi, yi), xf, yf), grad(hash(xi + 1, yi), xf - 1, yf), u);
      var b = LerpUnclamped(grad(hash(xi, yi + 1), xf, yf - 1), grad(hash(xi + 1, yi + 1), xf - 1, yf - 1), u);
      return Clamp01((LerpUnclamped(a, b, v) + 1) / 2);
    }
  }

  [Serializable] public struct Rect : IEquatable<Rect> {
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }
    public static Rect zero => new Rect();
    public Vector2 position { get => new Vector2(x, y); set { x = value.x; y = value.y; } }
    public Vector2 size { get => new Vector2(width, height); set { width = value.x; height = value.y; } }
    public Vector2 center { get => new Vector2(x + width / 2, y + height / 2); set { x = value.x - width / 2; y = value.y - height / 2; } }
    public Vector2 min { get => new Vector2(xMin, yMin); set { xMin = value.x; yMin = value.y; } }
    public Vector2 max { get => new Vector2(xMax, yMax); set { xMax = value.x; yMax = value.y; } }
    public float xMin { get => x; set { var m = xMax; x = value; width = m - x; } }
    public float yMin { get => y; set { var m = yMax; y = value; height = m - y; } }
    public float xMax { get => x + width; set => width = value - x; }
    public float yMax { get => y + height; set => height = value - y; }
    public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
    public bool Contains(Vector3 p) => Contains((Vector2)p);
    public bool Overlaps(Rect o) => o.xMax > xMin && o.xMin < xMax && o.yMax > yMin && o.yMin < yMax;
    public static bool operator ==(Rect a, Rect b) => a.Equals(b);
    public static bool operator !=(Rect a, Rect b) => !a.Equals(b);
    public bool Equals(Rect o) => x == o.x && y == o.y && width == o.width && height == o.height;
    public override bool Equals(object o) => o is Rect r && Equals(r);
    public override int GetHashCode() => HashCode.Combine(x, y, width, height);
    public override string ToString() => $"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})";
  }

  [Serializable] public struct Bounds {
    public Vector3 center, extents;
    public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size / 2; }
    public Vector3 size { get => extents * 2; set => extents = value / 2; }
    public Vector3 min { get => center - extents; set => SetMinMax(value, max); }
    public Vector3 max { get => center + extents; set => SetMinMax(min, value); }
    public void SetMinMax(Vector3 min, Vector3 max) { extents = (max - min) / 2; center = min + extents; }
    public void Encapsulate(Vector3 p) => SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p));
    public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }
    public void Expand(float amount) => extents += Vector3.one * amount / 2;
    public bool Contains(Vector3 p) => p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
    public bool Intersects(Bounds b) => min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
    public Vector3 ClosestPoint(Vector3 p) => Vector3.Max(min, Vector3.Min(max, p));
    public override string ToString() => $"Center: {center}, Extents: {extents}";
  }

  public static class Random {
    [Serializable] public struct State { [SerializeField] internal uint s0, s1, s2, s3; }
    static State st;
    /// <summary>
    /// The generator starts from seed 0, and again on every reset, so each run gives the same
    /// sequence; Unity instead seeds it from an arbitrary value such as the clock at startup, so
    /// its runs differ.
    /// </summary>
    static Random() => reset();
    internal static void reset() => InitState(0);
    public static State state { get => st; set => st = value; }
    public static void InitState(int seed) {
      var s = (uint)seed; st.s0 = s; st.s1 = s = s * 1812433253 + 1; st.s2 = s = s * 1812433253 + 1; st.s3 = s * 1812433253 + 1;
    }
    static uint next() {
      uint t = st.s0 ^ (st.s0 << 11); st.s0 = st.s1; st.s1 = st.s2; st.s2 = st.s3;
      return st.s3 = st.s3 ^ (st.s3 >> 19) ^ t ^ (t >> 8);
    }
    public static float value => (next() & 0x7FFFFF) / 8388607f;
    public static float Range(float min, float max) => min + (max - min) * value;
    public static int Range(int min, int max) => max <= min ? min : min + (int)(next() % (uint)(max - min));
    public static Vector2 insideUnitCircle { get { var a = value * 2 * Mathf.PI; var r = Mathf.Sqrt(value); return new Vector2(Mathf.Cos(a) * r, Mathf.Sin(a) * r); } }
    public static Vector3 onUnitSphere { get { var z = Range(-1f, 1f); var a = value * 2 * Mathf.PI; var r = Mathf.Sqrt(1 - z * z); return new Vector3(Mathf.Cos(a) * r, Mathf.Sin(a) * r, z); } }
  }
}
