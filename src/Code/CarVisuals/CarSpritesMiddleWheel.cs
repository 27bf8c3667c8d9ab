/*
 * Every frame, places this object at a fraction of the way between two wheels and turns it to
 * match their slope. If wheelToRotate is set, it copies the left wheel's rotation onto it.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;
using AdvancedInspector;

namespace Assets.Code.CarVisuals {
  [AdvancedInspector(true)]
  public class CarSpritesMiddleWheel : MonoBehaviour, IMB_Update {
    [SerializeField] float positionRatio = .5f;
    [SerializeField] Transform leftWheel, rightWheel;
    [SerializeField, Group("Optional")] Transform wheelToRotate;

    public void Update() { run(); }

    /// <summary>
    /// Inspect also exposes run as an inspector button, so it can be run by hand.
    /// </summary>
    [Inspect(Priority = 1)]
    void run() {
      var left = leftWheel.localPosition;
      var right = rightWheel.localPosition;
      var deltaVector = right - left;
      // Local positions are used, so the wheels and this object should share a parent. Example:
      // ratio 0.5, left (0,0), right (4,2) gives (2,1), and the angle is atan2(2,4), about 26.6
      // degrees.
      transform.localPosition = left + deltaVector * positionRatio;
      transform.localRotation = Quaternion.Euler(0, 0, Mathf.Atan2(deltaVector.y, deltaVector.x)*Mathf.Rad2Deg);
      if (wheelToRotate) wheelToRotate.localRotation = leftWheel.localRotation;
    }
  }
}
