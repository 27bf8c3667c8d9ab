/*
 * Sends one analytics event, built from the configured action and label, when a collider on the
 * Body or Wheel layer enters this object's 2D trigger, at most once per cooldown seconds.
 */
using com.beltelor.LORVARELGame.Analytics;
using UnityEngine;

namespace Assets.Code.Utils {
  public class AnalyticsOnTrigger : MonoBehaviour {
    /// <summary>
    /// Shared by every instance and read on each qualifying trigger, so it must be assigned before
    /// the first one fires.
    /// </summary>
    public static LORVARELAnalytics analytics;
    public float cooldown = 1;
    public string action;
    public string label;

    /// <summary>
    /// Starting at float.MinValue makes the first cooldown check pass whatever Time.time is.
    /// </summary>
    float lastTrigger = float.MinValue;

    void OnTriggerEnter2D(Collider2D collision) {
      if (!enabled) return;
      if (Time.time - lastTrigger < cooldown) return;
      if (collision.gameObject.layer == (int) unity_setting_handles.Layers.Body || collision.gameObject.layer == (int) unity_setting_handles.Layers.Wheel) {
        lastTrigger = Time.time;
        analytics.report(new Init.AE_OnTrigger(action, label));
      }
    }
  }
}
