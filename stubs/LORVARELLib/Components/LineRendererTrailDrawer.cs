// Stand-in for the maker's library (com.beltelor.LORVARELLib.Components): a trail behind a moving object, kept as the points a line renderer would draw.
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Components {
  public class LineRendererTrailDrawer : MonoBehaviour, IMB_LateUpdate {
    [SerializeField] float _duration = 0.3f;
    readonly List<(Vector3 point, float time)> trail = new List<(Vector3, float)>();
    Vector3? forcedWorldSpeed;

    // The trail's points move at this speed, so it streams away from an object that stands still.
    public void setForcedWorldSpeed(Vector3 speed) => forcedWorldSpeed = speed;

    public void LateUpdate() {
      var now = Time.time;
      if (forcedWorldSpeed is Vector3 speed)
        for (var i = 0; i < trail.Count; i++) trail[i] = (trail[i].point + speed * Time.deltaTime, trail[i].time);
      trail.RemoveAll(p => now - p.time > _duration);
      trail.Add((transform.position, now));
    }
  }
}
