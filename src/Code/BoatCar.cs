/*
 * Drives a boat-style car each physics step: it caps and tapers forward drive near the maximum
 * speed, and it pushes from the motor point only while the motor trigger is active and the car is
 * upright. It also adds a horizontal push while spin is low, then applies tilt. Two timestamps,
 * refreshed while upright or moving, let a flipped car that stays stuck past a delay be tweened
 * back upright. init seeds the upright timestamp before the base setup runs.
 */
using AdvancedInspector;
using Assets.Code.Models;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Functional;
using DG.Tweening;
using UnityEngine;
using static Assets.Code.WorldBinding;

namespace Assets.Code {
  [AdvancedInspector]
  class BoatCar : BaseCar {
    [SerializeField] private Trigger2DStay motorTrigger;
    [SerializeField] private float forceRight = 100;
    [SerializeField] private float motorForce = 100;
    [SerializeField] private bool smoothMaxSpeed = false;
    [SerializeField] private float smoothMaxSpeedWindow = 5f;
    [SerializeField] private float rotationThreshold = 80f;
    [SerializeField] private float cantMoveDelaySeconds = 4f;
    [SerializeField] private float movingVelocityThreshold = 5f;
    [SerializeField] private ParticleSystem motorParticles;
    [SerializeField] private Transform particlesParent;

    private float lastMoveTime;
    private float lastOK;

    protected override void updatePhysicsInner(DriveMode driveMode, float tilt) {
      var velocity = body.velocity.magnitude;

      // Only rightward motion above the maximum cuts drive, so moving left at any speed keeps
      // accelerating.
      if (body.velocity.x > 0 && velocity > calculatedMaxSpeed)
        driveMode = DriveMode.Nothing;

      var forwardMod = 1f;
      var anyAccel = driveMode != DriveMode.Nothing;
      if (anyAccel && smoothMaxSpeed) {
        var speedCutOffStart = calculatedMaxSpeed - smoothMaxSpeedWindow;
        if (velocity > speedCutOffStart) {
          // With max 30, window 5 and speed 27.5, the cutoff starts at 25 and t is 0.5, giving
          // forwardMod 0.5; Lerp clamps t, so speeds above the maximum give 0.
          forwardMod = Mathf.Lerp(1f, 0f, (velocity - speedCutOffStart) / smoothMaxSpeedWindow);
        }
      }
      forwardMod *= driveMode == DriveMode.AccelerateBackward ? -1 : +1;

      var eulerAngles = body.transform.eulerAngles.z;
      // Any z angle from 90 to 270 degrees, inclusive, counts as upside down.
      flippedOver = eulerAngles >= 90 && eulerAngles <= 270;
      var isAccelerating = anyAccel && !flippedOver;

      var emission = motorParticles.emission;
      if (motorTrigger.triggerActive && isAccelerating) {
        // Pushes along the trigger's local right axis in world space, so the thrust follows the
        // hull's rotation.
        var up = ((Vector2) motorTrigger.transform.TransformDirection(Vector3.right)).normalized;
        body.AddForceAtPosition(up * (motorForce * forwardMod), motorTrigger.transform.position);
        emission.enabled = true;
      }
      else {
        emission.enabled = false;
      }


      // Clearing z each step keeps the particle emitter level whatever the body's rotation.
      var particlesRot = particlesParent.eulerAngles;
      particlesRot.z = 0;
      particlesParent.eulerAngles = particlesRot;


      var rotationIsGoodForAccelerating = Mathf.Abs(body.angularVelocity) <= rotationThreshold;
      if (isAccelerating && rotationIsGoodForAccelerating) {
        body.AddForce(new Vector2(forceRight * forwardMod, 0));
      }

      // man they moving forward
      if (body.velocity.magnitude >= movingVelocityThreshold) {
        lastMoveTime = Time.time;
      }
      // they are not flipped over, let's save that they aren't stuck
      if (!flippedOver) {
        lastOK = Time.time;
      }
      else {
        // they are flipped over and either not moving or stuck
        if (Time.time - Mathf.Max(lastOK, lastMoveTime) > cantMoveDelaySeconds) {
          // man, you stuck
          lastOK = Time.time;
          // With lastOK 10, lastMoveTime 12 and delay 4, this fires once time passes 16; resetting
          // lastOK stops a new tween starting every step for the next delay.
          DOTween.To(() => body.rotation % 360f, (f) => body.MoveRotation(f), 0, 1);
        }
      }

      handleTilt(tilt, tiltStrength, maxTiltSpeed, body);
    }

    public override void init(
      bool realPlayer, Option<PlayerHp> startingHealth, Option<CarInitData> carInitData, LevelNumber levelNumber
    ) {
      // Without this, lastOK would start at 0 and the stuck timer would count from then.
      lastOK = Time.time;
      base.init(realPlayer, startingHealth, carInitData, levelNumber);
    }
  }
}
