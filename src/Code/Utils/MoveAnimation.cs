/*
 * Moves the object at a constant velocity of movement units per second in its local space, in
 * Update or FixedUpdate as chosen.
 */
using UnityEngine;

namespace Assets.Code.Utils {
  public class MoveAnimation : MonoBehaviour {
    [SerializeField]
    private Vector3 movement = Vector3.right;

    [SerializeField]
    private UpdateOn updateOn = UpdateOn.UPDATE;

    public enum UpdateOn { UPDATE, FIXED_UPDATE }

    internal void Update() {
      if (updateOn != UpdateOn.UPDATE) return;
      transform.Translate(movement * Time.deltaTime);
    }

    internal void FixedUpdate() {
      if (updateOn != UpdateOn.FIXED_UPDATE) return;
      transform.Translate(movement * Time.fixedDeltaTime);
    }
  }
}
