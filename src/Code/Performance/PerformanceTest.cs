/*
 * Measures how long physics steps take in real time and draws the result as a coloured bar.
 * FixedUpdate stamps a start time, and a coroutine resumed after each fixed step records the
 * elapsed time. The largest value since the last OnGUI call is kept. OnGUI clears the recording
 * flags and draws a bar whose height, colour and opacity grow with that maximum. The object
 * survives scene loads, so the measurement spans scenes.
 */
using System.Collections;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Logger;
using System.Linq;
using UnityEngine;

namespace Assets.Code.Performance {
  internal class PerformanceTest : MonoBehaviour {
    /// <summary>
    /// True from a step's start until OnGUI clears it; while true, endPhysics keeps measuring from
    /// the latest start.
    /// </summary>
    private bool physicsStarted;
    int physicsStep = 0;
    float physicsStart;
    float lastDiff;
    private bool startedRecording = false;

    internal void Start() {
      DontDestroyOnLoad(gameObject);
      StartCoroutine(test());
    }

    private static readonly WaitForFixedUpdate waitForFixedUpdate = new WaitForFixedUpdate();

    /// <summary>
    /// WaitForFixedUpdate resumes this loop after the fixed step, so endPhysics sees the time taken
    /// since FixedUpdate ran.
    /// </summary>
    IEnumerator test() {
      while (true) {
        yield return waitForFixedUpdate;
        endPhysics();
      }
      // ReSharper disable once IteratorNeverReturns
    }

    internal void FixedUpdate() {
      beginPhysics();
    }

    void log(string text) {
      Debug.Log(physicsStep + " " + text);
    }

    /// <summary>
    /// If a start is still open, it is closed before the new timestamp, so the gap from the
    /// previous start is also recorded.
    /// </summary>
    void beginPhysics() {
      physicsStep++;
      if (physicsStarted) {
        endPhysics();
      }
      physicsStarted = true;
      physicsStart = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// The first measurement after a reset replaces the stored value; later ones keep the maximum.
    /// </summary>
    void endPhysics() {
      if (physicsStarted) {
        var diff = Time.realtimeSinceStartup - physicsStart;

        if (!startedRecording) {
          startedRecording = true;
          lastDiff = diff;
        }
        else {
          lastDiff = Mathf.Max(lastDiff, diff);
        }
      }
    }

    /// <summary>
    /// Unity can call OnGUI several times per frame, and each call starts a fresh maximum.
    /// </summary>
    public void OnGUI() {
      startedRecording = false;
      physicsStarted = false;

      // Seconds are turned into bar pixels at 100 px per ms, e.g. 1.5 ms gives 150 px, a colour
      // halfway from green to red, and full opacity; at 50 px or less the bar is invisible.
      var diff = lastDiff * 1000f * 100f;

      Color color = Color.Lerp(Color.green, Color.red, Mathf.InverseLerp(100, 200, diff));
      color.a = Mathf.InverseLerp(50, 150, diff);
      GUIDrawRect(new Rect(10, 10, 10, diff), color);
    }
    
    public static void GUIDrawRect(Rect position, Color color) {
      
      // The style is built once with a white texture, so GUI.color alone sets the tint; the colour
      // is reset to white afterwards so that later GUI calls are not tinted.
      if (_staticRectStyle == null) {
        _staticRectStyle = new GUIStyle();
        _staticRectStyle.normal.background = Texture2D.whiteTexture;
      }
      GUI.color = color;
      GUI.Box(position, GUIContent.none, _staticRectStyle);
      GUI.color = Color.white;
    }
    
    private static GUIStyle _staticRectStyle;
  }
}
