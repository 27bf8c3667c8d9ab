/*
 * Each time it is enabled, it pushes its Rigidbody2D with an impulse of movement. If the interval
 * is positive, it schedules the same impulse to repeat at that interval, and the callback reports
 * whether the component is still enabled.
 */
using com.beltelor.LORVARELLib.Concurrent;
using UnityEngine;

namespace Assets.Code.Utils {
  [RequireComponent(typeof(Rigidbody2D))]
  public class ForceOnEnable : MonoBehaviour {
    [SerializeField]
    private Vector2 movement = Vector2.right;

    [SerializeField]
    private float repeatEveryXSeconds = 0f;

    private Rigidbody2D body;

    internal void Awake() {
      body = GetComponent<Rigidbody2D>();
    }

    internal void OnEnable() {
      body.AddForce(movement, ForceMode2D.Impulse);

      if (repeatEveryXSeconds > 0f)
        ASync.EveryXSeconds(repeatEveryXSeconds, this, () => {
          body.AddForce(movement, ForceMode2D.Impulse);

          return this.enabled;
        });
    }
  }
}
