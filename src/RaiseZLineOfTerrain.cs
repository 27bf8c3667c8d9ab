/*
 * Lets callers overwrite bottomLineY on the Level component of the scene object named Level, and
 * restore the value read in Awake.
 */
using Assets.Code;
using UnityEngine;

public class RaiseZLineOfTerrain : MonoBehaviour {
  private Level level;
  private float savedZ;

  private void Awake() {
    // GameObject.Find only returns active objects; if none is found, the member access throws.
    level = GameObject.Find("Level").gameObject.GetComponent<Level>();
    savedZ = level.bottomLineY;
  }

  public void raiseZLine(float z) => level.bottomLineY = z;

  public void ResetZLine() => level.bottomLineY = savedZ;
}
