// Stand-in for the maker's library (com.beltelor.LORVARELLib.Components.animations): SinusoidScale, which pulses an object's scale.
using UnityEngine;

namespace com.beltelor.LORVARELLib.Components.animations {
  public class SinusoidScale : MonoBehaviour {
    [SerializeField] float speed = 2;
    [SerializeField] Vector3 scaleTo = Vector3.one * 1.1f;
    Vector3 from;
    bool started;
    float timeShift;

    // Moves the pulse's phase by t of a whole cycle.
    public void setTimeShift(float t) => timeShift = t * Mathf.PI * 2;

    void OnEnable() {
      if (!started) { from = transform.localScale; started = true; }
    }

    void Update() {
      var t = (Mathf.Sin(Time.time * speed + timeShift) + 1) * .5f;
      transform.localScale = Vector3.Lerp(from, Vector3.Scale(from, scaleTo), t);
    }
  }
}
