/*
 * Each DoLightening call fades the sprite from invisible up to opaque and back down. Per-frame
 * alpha steps come from the start and end time values. Update drives the fade and writes the
 * working colour every frame. The Edit and Reset methods change those step sizes and restore the
 * values captured in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class Lightening : MonoBehaviour {
  public float lighteningStartTime;

  public float lighteningEndTime;

  private bool allowToDoLightening = false;

  private bool finishedStart = false;

  private SpriteRenderer sprite;

  private Color tempColor;

  private float savedStartTime;

  private float savedEndTime;

  private void Awake() {
    sprite = gameObject.GetComponent<SpriteRenderer>();
    tempColor = sprite.color;
    tempColor.a = 0;
    sprite.color = tempColor;
    // Saved so that ResetLighteningStart and ResetLighteningEnd can restore the inspector values
    // after edits.
    savedStartTime = lighteningStartTime;
    savedEndTime = lighteningEndTime;
  }

  private void Update() {
    if (allowToDoLightening) {
      StartLightening();

      // EndLightening runs in the same frame that StartLightening sets finishedStart. After that,
      // the rise does nothing because the flag stays set.
      if (finishedStart)
        EndLightening();
    }

    // Written every frame, even when idle, so tempColor alone decides the sprite's colour.
    sprite.color = tempColor;
  }

  public void DoLightening() {
    ResetLightening();
    allowToDoLightening = true;
  }

  public void EditLighteningStartTime(float time) {
    this.lighteningStartTime = time;
  }

  public void EditLighteningEndTime(float time) {
    this.lighteningEndTime = time;
  }

  public void ResetLighteningTime() {
    ResetLighteningEnd();
    ResetLighteningStart();
  }

  public void ResetLighteningStart() {
    this.lighteningStartTime = savedStartTime;
  }

  public void ResetLighteningEnd() {
    this.lighteningEndTime = savedEndTime;
  }

  /// <summary>
  /// Restarts from invisible, even if called mid-flash.
  /// </summary>
  private void ResetLightening() {
    tempColor.a = 0;
    allowToDoLightening = false;
    finishedStart = false;
  }

  private void StartLightening() {
    // The step is per frame and not scaled by time: a lighteningStartTime of 10 adds 0.01 per
    // frame, reaching 1 in about 100 frames.
    if (sprite.color.a < 1.0f && !finishedStart)
      tempColor.a += 0.001f * lighteningStartTime;
    else
      finishedStart = true;
  }

  private void EndLightening() {
    if (sprite.color.a > 0.0f)
      tempColor.a -= 0.001f * lighteningEndTime;
    else {
      // Once alpha reaches zero, the cycle stays idle until the next DoLightening.
      allowToDoLightening = false;
      finishedStart = false;
    }
  }
}
