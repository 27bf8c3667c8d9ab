/*
 * Drives one animation speed from the car's motion. update reads a raw speed from the chosen
 * source and scales it by animatorSpeedRatio according to the clamp mode. It then clamps the
 * result to plus or minus animationMaxSpeed and passes it to setSpeed, which subclasses implement.
 * When stopAnimationWhenReleased is set and the drive mode is Nothing, the speed is zero.
 */
using System;
using com.beltelor.LORVARELLib.Collection;
using UnityEngine;

namespace Assets.Code.CarVisuals {
  public abstract class CarAnimationSimple : CarAnimationBase {
    public CarSprites.AnimatorSpeedType animatorSpeedType = CarSprites.AnimatorSpeedType.LeftWheelRotation;
    public CarSprites.AnimatorClampType animatorClampType = CarSprites.AnimatorClampType.NonClamped;
    public float animationMaxSpeed = 10000;

    public float animatorSpeedRatio;

    public bool stopAnimationWhenReleased;

    protected abstract void setSpeed(float speed);

    public override void update(BaseCar car, 
      Assets.Code.Cars.assets.CarAudioPlayer carAudio, BaseCar.DriveMode driveMode, int lastWheelCollision) {
      var speed = stopAnimationWhenReleased && driveMode == BaseCar.DriveMode.Nothing 
        ? 0
        : Mathf.Clamp(animatorScale(animatorSpeed(animatorSpeedType, car)), -animationMaxSpeed, animationMaxSpeed);
      setSpeed(speed);
    }

    public static float animatorSpeed(CarSprites.AnimatorSpeedType animatorSpeedType, BaseCar car) {
      switch (animatorSpeedType) {
        case CarSprites.AnimatorSpeedType.LeftWheelRotation:
          // Negated, so clockwise wheel spin gives a positive value. A car that is not a
          // BaseCarWithWheels yields 0.
          return -((car as BaseCarWithWheels)?.leftWheel.angularVelocity ?? 0);
        case CarSprites.AnimatorSpeedType.BodyVelocityX:
          return car.body.velocity.x;
        default:
          // Any speed source other than these two throws.
          throw new ArgumentOutOfRangeException();
      }
    }

    /// <summary>
    /// Example with speed -4 and ratio 2: NonClamped gives -8, ClampedToZero gives 0, Mirrored
    /// gives 8.
    /// </summary>
    public float animatorScale(float speed) {
      switch (animatorClampType) {
        case CarSprites.AnimatorClampType.NonClamped:
          return speed * animatorSpeedRatio;
        case CarSprites.AnimatorClampType.ClampedToZero:
          return Mathf.Max(speed * animatorSpeedRatio, 0f);
        case CarSprites.AnimatorClampType.Mirrored:
          return Mathf.Abs(speed * animatorSpeedRatio);
        default:
          throw new ArgumentOutOfRangeException();
      }
    }
  }
}
