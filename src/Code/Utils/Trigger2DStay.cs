/*
 * Sets triggerActive each fixed step to whether any trigger-stay callback arrived since the
 * previous FixedUpdate, then resets the count.
 */
using UnityEngine;

namespace Assets.Code.Utils {
  class Trigger2DStay : MonoBehaviour {
    public bool triggerActive;
    int triggerCount;

    void OnTriggerStay2D(Collider2D collision) {
      triggerCount++;
    }

    void FixedUpdate() {
      triggerActive = triggerCount > 0;
      triggerCount = 0;
    }
  }
}
