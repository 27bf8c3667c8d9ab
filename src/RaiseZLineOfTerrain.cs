/*
 * Lets callers overwrite bottomLineY on the Level component of the scene object named Level, and
 * restore the value read in Awake.
 */
using Assets.Code;
using UnityEngine;

public class RaiseZLineOfTerrain : MonoBehaviour {
  private Level level;
  private float savedBottomLineY;

  private void Awake() {
    // GameObject.Find only returns active objects; if none is found, the member access throws.
    level = GameObject.Find("Level").gameObject.GetComponent<Level>();
    savedBottomLineY = level.bottomLineY;
  }

  public void raiseZLine(float bottomLineY) => level.bottomLineY = bottomLineY;

  public void ResetZLine() => level.bottomLineY = savedBottomLineY;
}
