/*
 * Chooses one Spine animation from a list by speed threshold. update first decides whether the car
 * is in the air by comparing lastWheelCollision with framesToRegisterAirTime. In the air it calls
 * an overridable hook that does nothing here; on the ground it picks an entry and sets the
 * animation name and time scale. With custom sounds enabled, the matching audio clip is passed to
 * the car audio player in both cases, so an unset clip is passed as none.
 */
using System;
using Assets.Code.Cars.assets;
using com.beltelor.LORVARELLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;
using Spine.Unity;
using AdvancedInspector;

namespace Assets.Code.CarVisuals {
  public abstract class MultipleCarAnimationsBase : CarAnimationBase {
    [Serializable]
    public struct AnimationBasedOnSpeed {
      [SpineAnimation] public string animationName;
      public bool ignoreSpeedRatio;
      public float speedThreshold;
      public float speedRatio;
      public AudioClip audioClip;
    }

    // Required Components
    [SerializeField, NotNull] protected SkeletonAnimation skeletonAnimation;

    public bool isEnabled { get; set; } = true;
    [SerializeField] protected CarSprites.AnimatorSpeedType animatorSpeedType = CarSprites.AnimatorSpeedType.LeftWheelRotation;
    [SerializeField] protected float animationMaxSpeed = 10000f;
    [SerializeField] protected float animationMinSpeed = -10000f;
    // In case for example in air animation we want to play sound
    [SerializeField] AudioClip inAirAnimationAudioClip;
    [SerializeField] int framesToRegisterAirTime = 10;
    [SerializeField, Help(HelpType.Info, "If set to true all audio clips in animations will be used (None disables the sound), otherwise fields will be ignored.")]
    bool _enableCustomSoundsForAnimations = false;

    [SerializeField] AnimationBasedOnSpeed[] animations;

    public override void inMenuUpdate() {
    }

    public override void update(BaseCar car, CarAudioPlayer carAudio, BaseCar.DriveMode driveMode, int lastWheelCollision) {
      if (!isEnabled) return;

      // With the default of 10, a count of 10 or more counts as in the air and 9 counts as on the
      // ground.
      var inAir = lastWheelCollision >= framesToRegisterAirTime;
      if (inAir) {
        setInAirAnimation(car);
        if (_enableCustomSoundsForAnimations) carAudio.changeAudioClip(inAirAnimationAudioClip);
      }
      else {
        setGroundAnimation(car, carAudio);
      }
    }

    protected virtual void setInAirAnimation(BaseCar car) {
      // do nothing
    }

    protected virtual void setGroundAnimation(BaseCar car, CarAudioPlayer carAudio) {
      // The first entry is the fallback when no threshold is reached, so the array must hold at
      // least one entry or indexing throws.
      var animationBasedOnSpeed = animations[0];
      var speed = CarAnimationSimple.animatorSpeed(animatorSpeedType, car);
      float animatorSpeed;

      // The last entry in array order whose threshold is at most the speed wins. Example:
      // thresholds 0, 5, 10 and speed 7 select the second entry; a speed of -1 keeps the first.
      foreach (var animation in animations) {
        if (speed >= animation.speedThreshold) {
          animationBasedOnSpeed = animation;
        }
      }
      // With ignoreSpeedRatio the current timeScale is kept; otherwise speed times ratio is
      // clamped to [animationMinSpeed, animationMaxSpeed], so speed 7 with ratio 2 gives 14.
      animatorSpeed = animationBasedOnSpeed.ignoreSpeedRatio ? skeletonAnimation.timeScale : Mathf.Clamp(speed * animationBasedOnSpeed.speedRatio, animationMinSpeed, animationMaxSpeed);

      skeletonAnimation.AnimationName = animationBasedOnSpeed.animationName;
      skeletonAnimation.timeScale = animatorSpeed;

      if (_enableCustomSoundsForAnimations) carAudio.changeAudioClip(animationBasedOnSpeed.audioClip);
    }
  }
}
