/*
 * Writes the computed speed to the Animator float "speed"; in menus the parameter is fixed at 1.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.CarVisuals {
  public class CarAnimationWithAnimator : CarAnimationSimple {
    [NotNull] public Animator animator = default(Animator);

    public override void inMenuUpdate() => animator.SetFloat("speed", 1f);

    protected override void setSpeed(float speed) => animator.SetFloat("speed", speed);
  }
}
