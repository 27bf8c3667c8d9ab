// Stand-in for the Unity engine (UnityEngine): Time, advancing a fixed 1/60 s each frame so runs repeat exactly.
namespace UnityEngine {
  public static class Time {
    static float _time, _deltaTime;
    public static int frameCount { get; private set; }
    public static float timeScale { get; set; } = 1;
    public static float fixedDeltaTime { get; set; } = 0.02f;
    public static float fixedTime { get; internal set; }
    public static float unscaledTime { get; private set; }
    public static float unscaledDeltaTime { get; private set; }
    /// <summary>
    /// This grows only by the simulated frame time, unlike Unity, where it follows the real clock.
    /// </summary>
    public static float realtimeSinceStartup { get; private set; }
    public static bool inFixedTimeStep { get; internal set; }
    public static float time => inFixedTimeStep ? fixedTime : _time;
    public static float deltaTime => inFixedTimeStep ? fixedDeltaTime : _deltaTime;
    internal static void advance() {
      frameCount++;
      unscaledDeltaTime = Host.frameTime;
      _deltaTime = unscaledDeltaTime * timeScale;
      _time += _deltaTime; unscaledTime += unscaledDeltaTime; realtimeSinceStartup += unscaledDeltaTime;
    }
    internal static void reset() {
      _time = _deltaTime = fixedTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0;
      frameCount = 0; timeScale = 1; fixedDeltaTime = 0.02f; inFixedTimeStep = false;
    }
  }
}
