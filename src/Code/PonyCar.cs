/*
 * Drives a pony-ridden car's Spine animation from its physics state each update, keeps the body's
 * tilt inside a set range, and then hands control to the base car. In the air the jump animation
 * plays at normal speed. On the ground the run animation plays, scaled by forward speed, when the
 * car is moving fast enough or is accelerating forward; otherwise the idle animation plays. The
 * saved pony skin is read and applied in init before the base car initializes.
 */
using AdvancedInspector;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using Spine;
using Spine.Unity;
using UnityEngine;
using Option = com.beltelor.LORVARELLib.Functional.Option;
using Skeleton = Spine.Skeleton;

namespace Assets.Code {
    [AdvancedInspector(true)]
    class PonyCar : Car {
        [SerializeField] private float velocityAnimationScale = 1f;
        [SerializeField] private float idleanimationMaxSpeed = 1f;
		[SerializeField] private float minRotation = -45.0F;
		[SerializeField] private float maxrotation = 45;
        [SerializeField] private float rotateBackForce = 50;
        
        [Header("Pony stuff")]
        [SerializeField] private SkeletonAnimation ponyAnimation;
        [SpineAnimation] public string runAnimation;
        [SpineAnimation] public string idleAnimation;
        [SpineAnimation] public string jumpAnimation;
        
        public override bool disableCarAudio => true;

        protected override void updatePhysicsInner(DriveMode driveMode, float tilt, bool wheelsInAir) {
            var forwardVelocity = calcForwardVelocity();
            if (wheelsInAir) {
                ponyAnimation.timeScale = 1;
                ponyAnimation.AnimationName = jumpAnimation;
            }
            else {
                if (Mathf.Abs(forwardVelocity) > idleanimationMaxSpeed || driveMode == DriveMode.AccelerateForward) {
                    // Playback speed follows forward velocity, for example velocity 3 with scale 1
                    // gives timeScale 3.
                    ponyAnimation.timeScale = forwardVelocity * velocityAnimationScale;
                    ponyAnimation.AnimationName = runAnimation;
                }
                else {
                    ponyAnimation.timeScale = 1;
                    ponyAnimation.AnimationName = idleAnimation;
                }
            }

			// localEulerAngles.z lies in 0 to 360; folding it to -180 to 180 lets it be compared
			// with the signed limits, for example 350 becomes -10.
			var z = body.transform.localEulerAngles.z;
			if (z > 180f)
				z -= 360f;
			// Outside the range a fixed torque is applied each update, not one that grows with the
			// overshoot: z = 60 with max 45 gives -50, and z = -60 with min -45 gives +50.
			if (z < minRotation || z > maxrotation) {
				var force = -rotateBackForce;
				if (z < minRotation) force = -force;

				body.AddTorque(force);
			}
		    // Only the forward-acceleration request is passed on; BaseCar.driveMode rebuilds the
		    // mode from that flag and a fixed false.
		    base.updatePhysicsInner(BaseCar.driveMode(driveMode == DriveMode.AccelerateForward, false), tilt, wheelsInAir);
        }

        public override void init(bool realPlayer, Option<WorldBinding.PlayerHp> startingHealth, Option<CarInitData> carInitData, Models.LevelNumber levelNumber) {
            var pony = Screens.PonyCustomizeScreen.ponySkin;
            pony.readPrefs();
            pony.apply(ponyAnimation);

            base.init(realPlayer, startingHealth, carInitData, levelNumber);
        }
	}
}
