/*
 * Shifts the object's local x by the camera's horizontal movement since the last frame, times
 * parallaxFactor; a factor of 1 moves it along with the camera.
 */
using UnityEngine;

namespace Assets.Code.Utils {
  public class Parallax : MonoBehaviour {
    public float parallaxFactor = 1f;
    private Transform cameraTransform;
    private float prevX;

    internal void LateUpdate() {
      if (cameraTransform == null) {
        var cam = Camera.main;
        if (cam == null) return;
        cameraTransform = cam.transform;
        if (cameraTransform == null) return;
        // Seeding prevX at the first lookup makes that frame move nothing.
        prevX = cameraTransform.position.x;
      }

      var newX = cameraTransform.position.x;

      var pos = transform.localPosition;
      pos.x += (newX - prevX) * parallaxFactor;
      transform.localPosition = pos;

      prevX = newX;
    }
  }
}
