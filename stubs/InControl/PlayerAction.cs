// Stand-in for the InControl input plug-in (InControl): key and control names, and a named action pressed while one of its bound keys is held.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl {
  public enum Key { None, UpArrow, DownArrow, LeftArrow, RightArrow, Escape, Key0, Pad0 }
  public enum InputControlType { None }

  public class PlayerAction {
    public readonly string Name;
    readonly List<KeyCode> keys = new List<KeyCode>();

    public PlayerAction(string name) { Name = name; }

    public void AddDefaultBinding(params Key[] keys) {
      foreach (var k in keys) {
        var n = k.ToString();
        this.keys.Add((KeyCode) Enum.Parse(typeof(KeyCode),
          n.StartsWith("Key") ? "Alpha" + n.Substring(3) : n.StartsWith("Pad") ? "Keypad" + n.Substring(3) : n));
      }
    }

    public bool IsPressed => keys.Exists(Input.GetKey);
    public bool WasPressed => keys.Exists(Input.GetKeyDown);

    public static implicit operator bool(PlayerAction action) => action.IsPressed;
  }
}
