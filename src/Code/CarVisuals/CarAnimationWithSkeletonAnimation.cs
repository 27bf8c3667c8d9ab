/*
 * Uses the computed speed as the skeleton animation's timeScale; menu updates leave the animation
 * untouched.
 */
using Spine.Unity;

namespace Assets.Code.CarVisuals {
  public class CarAnimationWithSkeletonAnimation : CarAnimationSimple {
  public SkeletonAnimation skeletonAnimation;

    protected override void setSpeed(float speed) {
      skeletonAnimation.timeScale = speed;
    }

    public override void inMenuUpdate() {
      // do nothing
    }
  }
}
