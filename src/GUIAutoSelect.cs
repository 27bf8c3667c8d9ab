/*
 * Wraps IMGUI text areas so that all their text is selected the moment one gains keyboard focus.
 * Each wrapper names the next control with Pre, draws it, and then calls Post. Post compares the
 * focused control's name with the one remembered in shared static state, and selects all only when
 * focus has changed. Call these from OnGUI, with a name unique among the controls drawn in that
 * pass.
 */
using UnityEngine;


public static class GUIAutoSelect {
  // TextArea
  public static string TextArea(string name, Rect pos, string text) {
    CoreAutoSelect.Pre(name);
    string result = GUI.TextArea(pos, text);
    CoreAutoSelect.Post(name);
    return result;
  }

  public static string TextArea(string name, Rect pos, string text, int maxLength) {
    CoreAutoSelect.Pre(name);
    string result = GUI.TextArea(pos, text, maxLength);
    CoreAutoSelect.Post(name);
    return result;
  }

  public static string TextArea(string name, Rect pos, string text, GUIStyle style) {
    CoreAutoSelect.Pre(name);
    string result = GUI.TextArea(pos, text, style);
    CoreAutoSelect.Post(name);
    return result;
  }

  public static string TextArea(string name, Rect pos, string text, int maxLength, GUIStyle style) {
    CoreAutoSelect.Pre(name);
    string result = GUI.TextArea(pos, text, maxLength, style);
    CoreAutoSelect.Post(name);
    return result;
  }
}

public static class GUILayoutAutoSelect {
  // TextArea
  public static string TextArea(string name, string text, params GUILayoutOption[] options) {
    CoreAutoSelect.Pre(name);
    string result = GUILayout.TextArea(text, options);
    CoreAutoSelect.Post(name);
    return result;
  }

  public static string TextArea(string name, string text, int maxLength, params GUILayoutOption[] options) {
    CoreAutoSelect.Pre(name);
    string result = GUILayout.TextArea(text, maxLength, options);
    CoreAutoSelect.Post(name);
    return result;
  }

  public static string TextArea(string name, string text, GUIStyle style, params GUILayoutOption[] options) {
    CoreAutoSelect.Pre(name);
    string result = GUILayout.TextArea(text, style, options);
    CoreAutoSelect.Post(name);
    return result;
  }

  public static string TextArea(string name, string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) {
    CoreAutoSelect.Pre(name);
    string result = GUILayout.TextArea(text, maxLength, style, options);
    CoreAutoSelect.Post(name);
    return result;
  }
}

public static class CoreAutoSelect {

  /// <summary>
  /// Shared by every wrapper, it stops select-all from repeating each frame while the same area
  /// stays focused.
  /// </summary>
  public static string lastFocusedControl = null;

  public static void Pre(string name) {
    GUI.SetNextControlName(name);
  }

  public static void Post(string name) {
    string focusedControl = GUI.GetNameOfFocusedControl();
    // Reacts only to a change of focus. Tabbing into area A selects all once; later frames find A
    // stored and leave the user's own selection alone.
    if (lastFocusedControl != focusedControl) {
      if (focusedControl == name) {

        // keyboardControl is this area's id here, because the focused name matched, so the fetched
        // TextEditor is this area's state.
        TextEditor editor = (TextEditor)GUIUtility.GetStateObject(typeof(TextEditor), GUIUtility.keyboardControl);
        editor.SelectAll();
        lastFocusedControl = focusedControl;
      }
      else if (focusedControl == "") {
        lastFocusedControl = focusedControl;
      }
      else if (lastFocusedControl == name) {
        lastFocusedControl = null;
      }
    }
  }
}
