/*
 * A state machine drives a Spine skeleton for a skateboard car. The base class's air and ground
 * callbacks are forwarded through two subjects to an Init object, which keeps the current state in
 * a reactive ref and recomputes it on each push. Each state change copies the matching clip, loop
 * flag and time scale to the skeleton. An obstacle hit starts a timed sway, knock-down and
 * stand-up sequence measured with Time.time. Otherwise, on the ground the rider rails, kicks at a
 * speed-dependent interval, idles or rides.
 */
using System.Linq;
using Assets.Code.CarVisuals;
using Assets.Code.Cars.assets;
using Assets.Code.Screens;
using Assets.Code.Screens.PlayUI;
using AdvancedInspector;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using JetBrains.Annotations;
using Spine;
using Spine.Unity;
using UnityEngine;
using AnimationState = Spine.AnimationState;

namespace Assets.Code.Cars
{
  public class SkateboardAnimations : MultipleCarAnimationsBase
  {
    /// <summary>
    /// One Spine clip with its loop flag and playback speed; getAnimData picks one of these per
    /// state.
    /// </summary>
    [System.Serializable]
    private class AnimationData
    {
      [SpineAnimation]
      public string animation;
      public bool isLooping;
      public float timeScale = 1;
    }

    [SerializeField] private AnimationData jumpAnimation;
    [SerializeField] private AnimationData fallAnimation;
    [SerializeField] private AnimationData rideAnimation;
    [SerializeField] private AnimationData railingAnimation;
    [SerializeField] private AnimationData kickAnimation;
    [SerializeField] private AnimationData idleAnimation;
    [SerializeField] private AnimationData knockDownAnimation;
    [SerializeField] private AnimationData standUpAnimation;
    [SerializeField] private AnimationData afterHitSwayAnimation;
    [SerializeField] private AnimationData[] trickAnimations;
    /// <summary>
    /// Below this absolute vertical speed an airborne board plays a trick instead of a jump or
    /// fall: with 0.2, a vertical speed of 0.1 gives Trick and 0.3 gives Jumping.
    /// </summary>
    [SerializeField] float trickVerticalVelocityThreshold = .2f;
    /// <summary>
    /// The shortest time the after-hit sway lasts before a ground update may start the knock-down.
    /// </summary>
    [SerializeField] float swayAfterHitMinimalDuration = 0.5f;
    [SerializeField] float waitToStandUpDur = 1f;

    [SerializeField, Help(HelpType.Tooltip, "Change these to adjust how often the player kicks when accelerating depending on velocity")]
    FRange kickDelayRange = new FRange(0.5f, 2f);
    [SerializeField, Help(HelpType.Tooltip, "Change these to adjust how often the player kicks when accelerating depending on velocity")]
    FRange velocityKickRange = new FRange(0f, 60f);
    [SerializeField] RCTurboParticles invulnerabilityParticles;

    /// <summary>
    /// These carry the base class's air and ground callbacks to the Init that subscribes to them.
    /// </summary>
    readonly Subject<BaseCar> setGround = new Subject<BaseCar>();
    readonly Subject<BaseCar> setAir = new Subject<BaseCar>();

    protected override void setInAirAnimation(BaseCar car) => setAir.push(car);
    protected override void setGroundAnimation(BaseCar car, Assets.Code.Cars.assets.CarAudioPlayer carAudio)
      => setGround.push(car);

    /// <summary>
    /// Built from the reactive inputs of one ride; all its subscriptions are tied to the backing
    /// GameObject.
    /// </summary>
    public class Init
    {
      readonly SkateboardAnimations backing;

      public IRxVal<SkateboardAnimState> animState => _animState;
      readonly IRxRef<SkateboardAnimState> _animState = RxRef.a(SkateboardAnimState.Idle);

      readonly IRxVal<bool> goPressed;
      readonly IRxVal<bool> isRailing;
      readonly IRxVal<float> velocity;

      /// <summary>
      /// fallDownStartTime is set when a hit starts the sequence, and knockDownAnimStartTime is set
      /// once the sway has lasted long enough on the ground. Both are cleared together after the
      /// whole sequence has played.
      /// </summary>
      Option<float> knockDownAnimStartTime;
      Option<float> fallDownStartTime;
      float nextKickTime;

      /// <summary>
      /// With the defaults, 0.5 + 0.6 + 1 gives 2.1 s from the knock-down start until the sequence
      /// resets.
      /// </summary>
      float totalKnockDownAnimDur => fallDownAnimDur + standUpAnimDur + backing.waitToStandUpDur;

      const float fallDownAnimDur = 0.5f;
      const float standUpAnimDur = 0.6f;

      public Init(
        SkateboardAnimations backing, IRxVal<bool> goPressed, IRxVal<bool> isRailing, IObservable<Unit> obstacleHit,
        IRxVal<float> velocity, IRxVal<bool> isInvulnerable
      ) {
        this.backing = backing;
        this.goPressed = goPressed;
        this.isRailing = isRailing;
        this.velocity = velocity;

        // A hit counts only when no sequence is running and the car is not invulnerable, so
        // repeated hits do not restart it.
        obstacleHit.subscribe(backing.gameObject, _ => {
          if (fallDownStartTime.isNone && !isInvulnerable.value) {
            fallDownStartTime = Time.time.some();
            knockDownAnimStartTime = F.none<float>();
          }
        });

        backing.setAir.subscribe(backing.gameObject, setInAirAnimation);
        backing.setGround.subscribe(backing.gameObject, setGroundAnimation);
        isInvulnerable.subscribe(backing.gameObject, inv => backing.invulnerabilityParticles.setEmission(inv));

        // This is the only place the skeleton's clip, loop and speed are set from the state.
        _animState.changesOpt().subscribe(backing.gameObject, t => {
          var data = getAnimData(t._2);
          backing.skeletonAnimation.loop = data.isLooping;
          backing.skeletonAnimation.AnimationName = data.animation;
          backing.skeletonAnimation.timeScale = data.timeScale;
        });
      }

      AnimationData getAnimData(SkateboardAnimState state) {
        switch (state) {
          case SkateboardAnimState.Idle: return backing.idleAnimation;
          case SkateboardAnimState.Kicking: return backing.kickAnimation;
          case SkateboardAnimState.Riding: return backing.rideAnimation;
          case SkateboardAnimState.Railing: return backing.railingAnimation;
          case SkateboardAnimState.Jumping: return backing.jumpAnimation;
          case SkateboardAnimState.Falling: return backing.fallAnimation;
          case SkateboardAnimState.Trick: {
            // An empty trick array leaves this loop without a return, falling through to the idle
            // clip below.
            foreach (var anim in backing.trickAnimations.random()) return anim;
            break;
          }
          case SkateboardAnimState.AfterHitSway: return backing.afterHitSwayAnimation;
          case SkateboardAnimState.KnockedDown: return backing.knockDownAnimation;
          case SkateboardAnimState.StandingUp: return backing.standUpAnimation;
        }

        return backing.idleAnimation; // in case trickAnimations is empty
      }

      void setInAirAnimation(BaseCar car) {
        // During a hit sequence the current state is kept once knock-down has begun, and is sway
        // before that. Otherwise, a vertical speed whose magnitude is under the threshold gives
        // Trick, rising gives Jumping and sinking gives Falling.
        _animState.value =
          fallDownStartTime.isSome
            ? knockDownAnimStartTime.isSome
              ? _animState.value
              : SkateboardAnimState.AfterHitSway
            : System.Math.Abs(car.body.velocity.y) < backing.trickVerticalVelocityThreshold
              ? SkateboardAnimState.Trick
              : car.body.velocity.y > 0
                ? SkateboardAnimState.Jumping
                : SkateboardAnimState.Falling;
      }

      void setGroundAnimation(BaseCar car) {
        _animState.value = calculateGroundAnim(car);
      }

      SkateboardAnimState calculateGroundAnim(BaseCar car) {
        //if we just started falling down
        if (fallDownStartTime.isSome && knockDownAnimStartTime.isNone && fallDownStartTime.get + backing.swayAfterHitMinimalDuration < Time.time) {
          knockDownAnimStartTime = Time.time.some();
        }
        else if (knockDownAnimStartTime.isSome  && knockDownAnimStartTime.get + totalKnockDownAnimDur < Time.time) {
          knockDownAnimStartTime = fallDownStartTime = F.none<float>();
        }

        switch (fallDownStartTime.isSome) {
          case true:
            // Knock-down holds for fallDownAnimDur plus waitToStandUpDur (1.5 s by default), then
            // stand-up fills the remaining 0.6 s until the reset above.
            return knockDownAnimStartTime.isSome
              ? knockDownAnimStartTime.get + fallDownAnimDur + backing.waitToStandUpDur > Time.time
                ? SkateboardAnimState.KnockedDown
                : SkateboardAnimState.StandingUp
              : SkateboardAnimState.AfterHitSway;
          default:
            // Railing takes precedence over kicking, idling and riding.
            if (isRailing.value) {
              return SkateboardAnimState.Railing;
            }
            // Prevents interrupting the kick animation since its so short
            if (_animState.value == SkateboardAnimState.Kicking && !isAnimationProgressDone(backing.skeletonAnimation.state))
              return SkateboardAnimState.Kicking;

            if (goPressed.value) {
              // A kick happens only while go is held and the scheduled time has passed; each kick
              // schedules the next one.
              bool shouldKick = nextKickTime < Time.time;

              if (shouldKick) {
                // With the default ranges, a velocity of 30, halfway through 0..60, maps halfway
                // through 0.5..2, so the next kick comes 1.25 s later.
                nextKickTime = Time.time +
                               MathUtils.remap(velocity.value,
                                               backing.velocityKickRange.from, backing.velocityKickRange.to,
                                               backing.kickDelayRange.from, backing.kickDelayRange.to);
                return SkateboardAnimState.Kicking;
              }
            }

            // A horizontal speed of up to 0.5 counts as standing still.
            return Mathf.Abs(car.body.velocity.x) <= 0.5f ? SkateboardAnimState.Idle : SkateboardAnimState.Riding;
        }
      }

      /// <summary>
      /// Reads track 0; a missing entry and a completed one both count as done, so an empty track
      /// cannot hold the Kicking state.
      /// </summary>
      static bool isAnimationProgressDone(AnimationState state) {
        var currentSkateboardAnimation = state.GetCurrent(0);
        return currentSkateboardAnimation == null || currentSkateboardAnimation.IsComplete;
      }
    }
  }
}
