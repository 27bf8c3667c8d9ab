/*
 * Widens a trail as its object moves faster. Each LateUpdate derives the speed from the position
 * change and eases the trail width toward the point in the width range that matches that speed.
 */
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;
using AdvancedInspector;

namespace Assets.Code.Pony {
  public class PonyTrailSizer : MonoBehaviour {
    public TrailRenderer trail;
    public RangeFloat trailWidthRange;
    public float maxMoveSpeed;
    public float changeSpeed;
    private Vector3 lastPos;

    public void OnEnable() {
      lastPos = transform.position;
      trail.startWidth = trailWidthRange.min;
    }

    public void OnDisable() {
      trail.startWidth = trailWidthRange.min;
    }

    public void LateUpdate() {
      // Frames with no elapsed time are skipped, since the speed would divide by zero.
      if (Mathf.Approximately(Time.deltaTime, 0)) return;
      var currentPos = transform.position;
      float speed = (currentPos - lastPos).magnitude / Time.deltaTime;
      lastPos = currentPos;

      float oldWidth = trail.startWidth;

      // Lerp clamps speed / maxMoveSpeed to 0..1, e.g. range .1–.5, max 10 and speed 5 give a
      // target of .3; the width then moves deltaTime * changeSpeed of the way there.
      trail.startWidth = trail.endWidth = Mathf.Lerp(oldWidth, Mathf.Lerp(trailWidthRange.min, trailWidthRange.max, speed / maxMoveSpeed),
        Time.deltaTime * changeSpeed);
    }
  }
}
