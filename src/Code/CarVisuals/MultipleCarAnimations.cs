/*
 * Switches the car's skeleton to an inspector-chosen animation when the base logic reaches the
 * in-air state.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

namespace Assets.Code.CarVisuals
{
    public class MultipleCarAnimations : MultipleCarAnimationsBase {
        [SerializeField]
        [SpineAnimation]
        private string inAirAnimationName;

        protected override void setInAirAnimation(BaseCar car)
        {
            skeletonAnimation.AnimationName = inAirAnimationName;
            // Reads track 0 only after the name is assigned.
            skeletonAnimation.state.GetCurrent(0).timeScaleMinimum = 1;
        }
    }
}
