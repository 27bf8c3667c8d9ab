/*
 * Each frame, it copies the main camera's position plus a per-axis offset onto the chosen axes of
 * this object, and optionally copies the camera's rotation.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

namespace Assets.Code.Utils {
  public class FollowCamera : MonoBehaviour, IMB_Update {
    private Transform cameraTransform;
    public bool x;
    public bool y;
    public bool z;
    public bool rotation;
    public Vector3 offset;

    public void Update() {
      // The camera transform is looked up lazily and cached; until a main camera exists, frames
      // are skipped.
      if (cameraTransform == null) {
        if (Camera.main == null) return;
        else cameraTransform = Camera.main.transform;
      }

      var t_co = transform.position;
      var camera_co = cameraTransform.position;

      // With x set and offset.x 2, a camera at x 10 puts this object at x 12; unselected axes keep
      // their own value.
      if (x) t_co.x = camera_co.x + offset.x;
      if (y) t_co.y = camera_co.y + offset.y;
      if (z) t_co.z = camera_co.z + offset.z;

      transform.position = t_co;

      if (rotation) {
        transform.rotation = cameraTransform.rotation;
      }
    }
  }
}
