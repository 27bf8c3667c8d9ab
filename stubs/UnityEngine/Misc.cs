// Stand-in for the Unity engine (UnityEngine): immediate-mode GUI (draws nothing), SystemInfo, WWW (no network) and the 3D Collider.
using System;
using System.Collections.Generic;

namespace UnityEngine {
  public class GUIStyleState {
    public Texture2D background { get; set; }
  }
  public class GUIStyle {
    public GUIStyleState normal { get; set; } = new GUIStyleState();
  }
  public class GUIContent {
    /// <summary>
    /// Each read builds a new empty GUIContent here, whereas Unity's none is a single shared
    /// instance.
    /// </summary>
    public static GUIContent none => new GUIContent();
  }
  public sealed class GUILayoutOption { }
  public class TextEditor {
    public string text { get; set; } = "";
    public int cursorIndex { get; set; }
    public int selectIndex { get; set; }
    public void SelectAll() { selectIndex = 0; cursorIndex = text.Length; }
  }
  public static class GUIUtility {
    static readonly Dictionary<(Type, int), object> states = new Dictionary<(Type, int), object>();
    public static int keyboardControl { get; set; }
    public static object GetStateObject(Type t, int controlID) {
      if (!states.TryGetValue((t, controlID), out var s)) states[(t, controlID)] = s = Activator.CreateInstance(t);
      return s;
    }
  }

  /// <summary>Nothing is drawn and no control takes focus; text areas return their text unchanged.</summary>
  public static class GUI {
    public static Color color { get; set; } = Color.white;
    public static void SetNextControlName(string name) { }
    public static string GetNameOfFocusedControl() => "";
    public static void Box(Rect position, GUIContent content, GUIStyle style) { }
    public static string TextArea(Rect position, string text) => text;
    public static string TextArea(Rect position, string text, int maxLength) => text;
    public static string TextArea(Rect position, string text, GUIStyle style) => text;
    public static string TextArea(Rect position, string text, int maxLength, GUIStyle style) => text;
  }
  public static class GUILayout {
    public static string TextArea(string text, params GUILayoutOption[] options) => text;
    public static string TextArea(string text, int maxLength, params GUILayoutOption[] options) => text;
    public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options) => text;
    public static string TextArea(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) => text;
  }

  public static class SystemInfo {
    /// <summary>
    /// The device model is a fixed string and no accelerometer is ever reported here, where Unity
    /// reports the hardware the game runs on.
    /// </summary>
    public static string deviceModel => "Stand-in Device";
    public static bool supportsAccelerometer => false;
  }

  /// <summary>A web request: there is no network here, so every request is done at once with an error.</summary>
  public class WWW : CustomYieldInstruction, IDisposable {
    public WWW(string url) { this.url = url; Debug.Log($"WWW: {url} (no network)"); }
    public string url { get; }
    public bool isDone => true;
    public float progress => 1;
    public string error => "Cannot resolve destination host";
    public string text => "";
    public byte[] bytes => new byte[0];
    public Texture2D texture => new Texture2D(8, 8);
    public override bool keepWaiting => false;
    public void Dispose() { }
  }

  public class Collider : Component {
    public bool enabled { get; set; } = true;
  }
}
