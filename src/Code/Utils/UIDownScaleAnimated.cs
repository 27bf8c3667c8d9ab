/*
 * Eases target toward the scale last assigned to targetLocalScale each frame; reading the property
 * gives the current scale, not the goal.
 */
using UnityEngine;
using com.beltelor.LORVARELLib.Components.Interfaces;

namespace Assets.Code.Utils {
  public sealed class UIDownScaleAnimated : UIDownScaleWithSound, IMB_Update, IMB_Awake {
    private Vector3 targetScale;
    public float scaleSpeed = 1;

    public override Vector3 targetLocalScale {
      get { return target.localScale; }
      set { targetScale = value; }
    }

    public void Awake() {
      base.Awake();
      targetScale = target.localScale;
    }

    public void Update() {
      var scale = target.localScale;
      int speedMultiplier = 1;
      // Shrinking runs three times faster: at 60 fps with scaleSpeed 1 the lerp covers 0.05 of the
      // gap per frame instead of about 0.017.
      if (scale.x > targetScale.x) {
        speedMultiplier = 3;
      }

      target.localScale = Vector3.Lerp(
        target.localScale, targetScale,
        Time.deltaTime * scaleSpeed * speedMultiplier
      );
    }
  }
}
