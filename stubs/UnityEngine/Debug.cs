// Stand-in for the Unity engine (UnityEngine): Debug, Application, PlayerPrefs, TextAsset, Resources; UnityEngine.Assertions.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
  public static class Debug {
    /// <summary>False in a release build; the player sets it for a development build.</summary>
    public static bool isDebugBuild { get; set; }
    static void write(string type, object message) => Console.WriteLine(type + (message?.ToString() ?? "Null"));
    public static void Log(object message) => write("", message);
    /// <summary>
    /// The context object is ignored in each overload here; Unity uses it to select that object
    /// from the console entry in the editor.
    /// </summary>
    public static void Log(object message, Object context) => write("", message);
    public static void LogWarning(object message) => write("Warning: ", message);
    public static void LogWarning(object message, Object context) => write("Warning: ", message);
    public static void LogError(object message) => write("Error: ", message);
    public static void LogError(object message, Object context) => write("Error: ", message);
    public static void LogException(Exception e) => write("Exception: ", e);
    public static void LogException(Exception e, Object context) => write("Exception: ", e);
    /// <summary>
    /// Draws nothing; Unity draws the line in the Scene view for the given duration.
    /// </summary>
    public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0, bool depthTest = true) { }
    public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0, bool depthTest = true) { }
  }

  public static class Application {
    public static bool isEditor => false;
    public static bool isPlaying => true;
    public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
    /// <summary>
    /// A fixed folder under the base directory; Unity gives a Linux player's data folder as the
    /// executable's name followed by _Data.
    /// </summary>
    public static string dataPath => Path.Combine(AppContext.BaseDirectory, "Data");
    public static string version { get; set; } = "1.0";
    /// <summary>URLs the game asked to open, in order (nothing opens here).</summary>
    public static readonly List<string> openedUrls = new List<string>();
    public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log($"OpenURL: {url}"); }
    internal static void reset() => openedUrls.Clear();
  }

  public static class PlayerPrefs {
    static readonly Dictionary<string, object> values = new Dictionary<string, object>();
    internal static void reset() => values.Clear();
    static T get<T>(string key, T d) => values.TryGetValue(key, out var v) && v is T t ? t : d;
    public static int GetInt(string key, int defaultValue = 0) => get(key, defaultValue);
    public static float GetFloat(string key, float defaultValue = 0) => get(key, defaultValue);
    public static string GetString(string key, string defaultValue = "") => get(key, defaultValue);
    public static void SetInt(string key, int value) => values[key] = value;
    public static void SetFloat(string key, float value) => values[key] = value;
    public static void SetString(string key, string value) => values[key] = value;
    public static bool HasKey(string key) => values.ContainsKey(key);
    /// <summary>Values stay in memory only, as the rest of the stand-in keeps its state: a run leaves no file behind.</summary>
    public static void Save() { }
  }

  public class TextAsset : Object {
    public TextAsset(string text) { this.text = text; }
    public string text { get; }
  }

  public static class Resources {
    static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
    internal static void reset() => assets.Clear();
    internal static void add(string path, Object asset) => assets[path] = asset;
    /// <summary>
    /// Only assets registered through Host.registerResource are found; Unity loads assets from the
    /// project's Resources folders.
    /// </summary>
    public static Object Load(string path) => assets.TryGetValue(path, out var a) && a ? a : null;
    public static T Load<T>(string path) where T : Object => Load(path) as T;
    public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.finish(); return op; }
  }

  public static partial class Host {
    /// <summary>Puts an asset where Resources.Load(path) finds it.</summary>
    public static void registerResource(string path, Object asset) => Resources.add(path, asset);
  }
}

namespace UnityEngine.Assertions {
  public class AssertionException : Exception {
    public AssertionException(string message, string userMessage) : base(userMessage == null ? message : $"{message}\n{userMessage}") { }
  }
  public static class Assert {
    public static void IsTrue(bool condition, string message = null) { if (!condition) throw new AssertionException("Value was False", message); }
  }
}
