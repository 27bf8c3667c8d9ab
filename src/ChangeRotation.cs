/*
 * Sets the world rotation to the Euler angles x, y, z. Both public methods do exactly the same
 * thing.
 */
using UnityEngine;

public class ChangeRotation : MonoBehaviour {
  public float x = 0;
  public float y = 0;
  public float z = 0;

  public void ChangeRotationOfThisObject() {
    transform.rotation = Quaternion.Euler(x, y, z);
  }

  public void ChangeRotationR() {
    transform.rotation = Quaternion.Euler(x, y, z);
  }
}
