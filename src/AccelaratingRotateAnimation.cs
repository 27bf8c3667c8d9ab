/*
 * Spins the object at rotation degrees per second, starting slowly on each enable and easing up to
 * full speed. reset restores the local rotation captured in Start.
 */
using UnityEngine;

public class AccelaratingRotateAnimation : MonoBehaviour {
  public Space space = Space.Self;
  public float accelarationSize = 10;
  public float accelarationSpeed = 2;
  public Vector3 rotation;

  private Quaternion initial;
  private float acc = 0;
  private float accStep = 1.002f;

  internal void Start() {
    initial = transform.localRotation;
  }

  internal void OnEnable() {
    acc = accelarationSize;
    accStep = accelarationSpeed * .001f + 1;
  }

  internal void Update() {
    if (acc <= 1) {
      transform.Rotate(rotation * Time.deltaTime, space);
    }
    else {
      // acc shrinks geometrically each frame. A size of 10 and speed of 2 give an accStep of
      // 1.002: spin starts at a tenth of full speed and reaches full speed after roughly 1150
      // frames.
      acc /= accStep;
      transform.Rotate(rotation * Time.deltaTime / acc, space);
    }
  }

  public void reset() {
    transform.localRotation = initial;
  }
}
