/*
 * Drives a physics car by setting the motors on its wheel joints every physics step, then adds
 * optional extra forces, checks whether a flipped car should lose, drives mud particles and
 * applies smoothed tilt. init must run first: it collects the motorised joints, finds the left
 * wheel and subscribes to collisions that update the timestamps and counters read later.
 * updatePhysicsInner builds a target wheel speed from the base speed, boost and several ratios,
 * picks the motor torque through getWheelForce, and writes both into every joint. Brake, speed
 * caps, flip timing and tilt all read inspector settings and the per-step state kept in private
 * fields.
 */
using System;
using System.Linq;
using AdvancedInspector;
using Assets.Code.Models;
using Assets.Code.Screens;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.unity_serialization;
using JetBrains.Annotations;
using Assets.Code.Utils;
using UnityEngine;
using AnyExts = com.beltelor.LORVARELLib.Extensions.AnyExts;

namespace Assets.Code {
  [AdvancedInspector]
  public class Car : BaseCarWithWheels {
    /// <summary>
    /// Target motor speed before boost and ratios; WheelJoint2D motors receive it negated,
    /// HingeJoint2D motors unnegated.
    /// </summary>
    public float wheelSpeed = 1500;
    public float wheelForce = 50;  
    /// <summary>
    /// Horizontal force added each physics step while a drive mode is active and the car is not
    /// flipped over.
    /// </summary>
    public float forceRight = 100;
    public float rotationForce = 0;
    public Vector2 relativeForce = Vector2.zero;

    [Serializable]   
    private class UnityOptionCarAccelerations : UnityOption<CarAccelerations> {}
    [SerializeField] 
    private UnityOptionCarAccelerations accelerationSettings;

    [Inspect("smoothMaxSpeedOn"), SerializeField] 
    private float smoothMaxSpeedWindow = 5;
    [SerializeField] private bool smoothMaxSpeed;
    /// <summary>
    /// Physics steps since any of the car's rigidbodies collided; only the realPlayer subscription
    /// in init resets it.
    /// </summary>
    private int framesSinceRBCollision = 0;
    /// <summary>
    /// Time.fixedTime of the left wheel's last collision enter or stay; read by the lower-speed
    /// rule.
    /// </summary>
    private float lastWheelLeftCollision;
    private bool smoothMaxSpeedOn { get { return smoothMaxSpeed; } }

    [SerializeField] private float cantMoveDelaySeconds = 4f;
    [SerializeField] private float movingVelocityThreshold = 3f;
    /// <summary>
    /// Last time the car counted as moving; together with lastWheelCollision it starts the
    /// flipped-over countdown.
    /// </summary>
    private float lastMoveTime;
    /// <summary>
    /// Set by a terrain collision of the left wheel and cleared after each physics step, so mud
    /// emits only during contact.
    /// </summary>
    private bool doMud = false;
    [Inspect("isMotorcycleOn"), SerializeField] private bool useLegacyWheelParticles = true;
    private ParticleSystem mudParticles;

    [SerializeField] private bool smoothSpeedup;
    [Inspect("smoothSpeedupOn"), SerializeField] 
    private float smoothSpeedupRatio = .1f;
    [Inspect("smoothSpeedupOn"), SerializeField] 
    private float smoothSpeedupThreshold;
    private bool smoothSpeedupOn { get { return smoothSpeedup; } }

    [SerializeField] private bool disableMotorOnHighSpeed;
    
    [SerializeField] private bool lowerSpeedWhenFrontWheelNotTouching;
    [Inspect("lowerSpeedOn"), SerializeField] private float lowerSpeedDelay = .1f;
    [Inspect("lowerSpeedOn"), SerializeField] private float lowerSpeedAngularVelocityThreshold = 20f;
    [Inspect("lowerSpeedOn"), SerializeField] private float lowerSpeedRatio = .5f;
    private bool lowerSpeedOn { get { return lowerSpeedWhenFrontWheelNotTouching; } }

    [Header("Stop when button is released"), SerializeField] private bool brakeWhenReleased;
    [Inspect("brakeWhenReleasedOn"), SerializeField] 
    protected float brakeWheelForce = 50;
    private bool brakeWhenReleasedOn {get{return brakeWhenReleased;}}

    [SerializeField] private UnityOptionTiltInertia tiltInertia;
    [Serializable] struct TiltInertia {
      public enum Mode : byte { MoveTowards, Lerp }
      public Mode mode;
      public float inertia;
    }
    [Serializable]
    private class UnityOptionTiltInertia : UnityOption<TiltInertia> {}

    [SerializeField] private bool loseWhenFlippedOver = true;

    [Serializable]
    public struct CarAcceleration {
      public float startingWheelForce;
      public float cappedWheelForce;
      public float wheelSpeedThreshold;
    }
    [Serializable]
    public struct CarAccelerations {
      public CarAcceleration backwards;
      public CarAcceleration forwards;
    }



    private WheelJoint2D[] wheelJoints;
    private HingeJoint2D[] hingeJoints;
    private SliderJoint2D[] sliders;

    private HingeJoint2D leftWheelJoint;

    /// <summary>
    /// Tilt after inertia smoothing; it carries over between steps, so one large input change is
    /// spread over several steps.
    /// </summary>
    [Inspect, ReadOnly] private float currentTiltWithInertia;
    protected override void updatePhysicsInner(DriveMode driveMode, float tilt, bool wheelsInAir) {
      var vel = body.velocity.magnitude;
      var forwardsVelocity = calcForwardVelocity();
      var angularVelocity = body.angularVelocity;

      var brakeOn = driveMode == DriveMode.Nothing && brakeWhenReleased;
      driveModeForSounds = driveMode;

      if(driveMode == DriveMode.AccelerateForward) {
        // The cap applies only while already moving in the driven direction, so pressing the
        // opposite direction keeps the motor powered for braking.
        if(body.velocity.x > 0 && vel > calculatedMaxSpeed) driveMode = DriveMode.Nothing;
      }
      else if (driveMode == DriveMode.AccelerateBackward) {
        if(body.velocity.x < 0 && vel > calculatedMaxSpeed) driveMode = DriveMode.Nothing;
      }

      float speedRatio = 1;
      float lowerSpeedRatio = 1;
      // Example: max speed 20 and window 5 give threshold 15; at speed 17.5 the ratio is 0.5, and
      // at 20 or more Mathf.Lerp clamps it to 0.
      if (driveMode != DriveMode.Nothing && smoothMaxSpeed) {
        var threshold = calculatedMaxSpeed - smoothMaxSpeedWindow;
        if (vel > threshold) {
          speedRatio = Mathf.Lerp(1, 0, (vel - threshold) / smoothMaxSpeedWindow);
        }
      }
      // Example: ratio .1 and threshold 10 at forward speed 5 give Lerp(.1, 1, .5) = .55; moving
      // backwards clamps it to .1.
      if(driveMode != DriveMode.Nothing && smoothSpeedup && forwardsVelocity < smoothSpeedupThreshold){
        speedRatio = Math.Min(
          speedRatio,
          Mathf.Lerp(smoothSpeedupRatio, 1, forwardsVelocity / smoothSpeedupThreshold)  
        );
      }
      // The local lowerSpeedRatio shadows the field, so this.lowerSpeedRatio reads the inspector
      // value; it applies only once the left wheel has been off contact longer than
      // lowerSpeedDelay and the angular velocity exceeds its threshold.
      if(lowerSpeedWhenFrontWheelNotTouching && Time.fixedTime - lastWheelLeftCollision > lowerSpeedDelay && angularVelocity > lowerSpeedAngularVelocityThreshold) {
        lowerSpeedRatio = Math.Min(lowerSpeedRatio, this.lowerSpeedRatio);  
      }

      var anyMotorOn = driveMode != DriveMode.Nothing;
      var usedWheelSpeed = anyMotorOn ? wheelSpeed * calculatedBoost * speedRatio * lowerSpeedRatio : 0;
      if (driveMode == DriveMode.AccelerateBackward)  usedWheelSpeed = -usedWheelSpeed;

      var usedWheelForce = wheelForce;
      var useMotors = anyMotorOn;

      // The brake keeps the motors on with zero target speed, so brakeWheelForce acts as holding
      // torque against wheel rotation.
      if(brakeOn) {
        usedWheelSpeed = 0;
        usedWheelForce = brakeWheelForce;
        useMotors = true;
      }

      for (int i = 0; i < wheelJoints.Length; i++) {
        var wheel = wheelJoints[i];
        var motor = wheel.motor;
        motor.motorSpeed = -usedWheelSpeed;
        motor.maxMotorTorque = getWheelForce(usedWheelForce, -wheel.jointSpeed, driveMode);
        // JointMotor2D is a struct, so changes take effect only when it is assigned back to the
        // joint.
        wheel.motor = motor;

        var shouldUseMotor = useMotors;
        // Before startedDriving the motor stays enabled whatever the input.
        if(!startedDriving) {
          shouldUseMotor = true;
          motor.motorSpeed = 0;
        }
        else {
          // With disableMotorOnHighSpeed, a wheel already spinning past the target is released
          // instead of being slowed by its motor; the brake is exempt.
          if(!brakeOn && disableMotorOnHighSpeed && (driveMode == DriveMode.AccelerateBackward ? wheel.jointSpeed > -usedWheelSpeed : wheel.jointSpeed < -usedWheelSpeed)) {
            shouldUseMotor = false;
          }
        }

        wheel.useMotor = shouldUseMotor;
      };
      for (int i = 0; i < hingeJoints.Length; i++) {
        var wheel = hingeJoints[i];
        var motor = wheel.motor;
        motor.motorSpeed = usedWheelSpeed;
        motor.maxMotorTorque = getWheelForce(usedWheelForce, wheel.jointSpeed, driveMode);
        wheel.motor = motor;

        var shouldUseMotor = useMotors;
        if(!startedDriving) {
          shouldUseMotor = true;
          motor.motorSpeed = 0;
        }
        else {
          if(!brakeOn && disableMotorOnHighSpeed && (driveMode == DriveMode.AccelerateBackward ? wheel.jointSpeed < usedWheelSpeed : wheel.jointSpeed > usedWheelSpeed)) {
            shouldUseMotor = false;
          }
        }

        wheel.useMotor = shouldUseMotor;
      };
      // Slider motors are configured but useMotor is always cleared, so after the first step they
      // never drive.
      for (int i = 0; i < sliders.Length; i++) {
        var slider = sliders[i];
        var motor = slider.motor;
        motor.maxMotorTorque = 100;
        motor.motorSpeed = slider.jointTranslation * 100;
        slider.motor = motor;
        slider.useMotor = false;
      }

      if(anyMotorOn) {
        /* force right logic */
        if (!flippedOver) {
          // Only speedRatio scales this push, not boost or the lower-speed ratio, and it points
          // left when reversing.
          body.AddForce(new Vector2(
            forceRight * speedRatio * (driveMode == DriveMode.AccelerateBackward ? -1 : 1),
            0
          ));

          if(relativeForce != Vector2.zero){
            body.AddRelativeForce(relativeForce);
          }

          // Torque is skipped when the body already spins with the same sign as rotationForce; a
          // body with zero angular velocity still gets it.
          if(!Mathf.Approximately(rotationForce, 0) && !(Math.Sign(rotationForce) == Math.Sign(angularVelocity))) {
            body.AddTorque(rotationForce);
          }
        }
      }

      framesSinceRBCollision++;
      // A car that has touched nothing for more than 10 steps counts as moving, so a car in the
      // air does not start losing.
      if(body.velocity.magnitude >= movingVelocityThreshold || framesSinceRBCollision > 10) {
        lastMoveTime = Time.fixedTime;
      }
      // Example: last move at 10 s, last wheel contact at 8 s and delay 4 s mean a flipped car
      // loses after 14 s.
      if(loseWhenFlippedOver && flippedOver && Time.time - Math.Max(lastWheelCollision, lastMoveTime) > cantMoveDelaySeconds) {
        lost = true;
      }

      if(isMotorcycleOn && mudParticles && useLegacyWheelParticles) {
        var em = mudParticles.emission;
        em.enabled = doMud;
        // Emission rate follows the left wheel's spin; 500 degrees per second gives 100 particles
        // per second.
        em.rateOverTime = new ParticleSystem.MinMaxCurve(Mathf.Abs(leftWheelJoint.jointSpeed) / 5);
        doMud = false;
      }

      if(tiltInertia.isSome) {
        var inertia = tiltInertia.__unsafeGetValue;
        if (inertia.mode == TiltInertia.Mode.MoveTowards) {
          // MoveTowards changes the tilt by at most 1/inertia per step, so inertia 10 allows 0.1
          // per step; Lerp instead covers that fraction of the remaining gap.
          currentTiltWithInertia = Mathf.MoveTowards(currentTiltWithInertia, tilt, 1/inertia.inertia);
        }
        else if (inertia.mode == TiltInertia.Mode.Lerp) {
          currentTiltWithInertia = Mathf.Lerp(currentTiltWithInertia, tilt, 1/inertia.inertia);
        }
      }
      else {
        currentTiltWithInertia = tilt;
      }
      handleTilt(currentTiltWithInertia, tiltStrength, maxTiltSpeed, body);
    }

    /// <summary>
    /// With acceleration settings and an active drive mode, torque grows from startingWheelForce to
    /// cappedWheelForce as joint speed goes from 0 to wheelSpeedThreshold. Example: 20 and 80 with
    /// threshold 1000 at joint speed 500 give 50. Reverse negates the speed so reversing also ramps
    /// up. A drive mode turned to Nothing by the speed cap, and the brake, get the plain force.
    /// </summary>
    private float getWheelForce(float newForce, float jointSpeed, DriveMode driveMode) {
      if (accelerationSettings.isSome && driveMode != DriveMode.Nothing) {
        var settings = accelerationSettings.__unsafeGetValue;
        var accel = driveMode == DriveMode.AccelerateForward ? settings.forwards : settings.backwards;
        jointSpeed = driveMode == DriveMode.AccelerateBackward ? -jointSpeed : jointSpeed;
        return Mathf.Lerp(accel.startingWheelForce, accel.cappedWheelForce, jointSpeed / accel.wheelSpeedThreshold);
      }
      else return newForce;
    }

    /// <summary>
    /// Positive when the velocity points along the body's facing, negative when it moves backwards
    /// relative to it.
    /// </summary>
    protected float calcForwardVelocity() {
      return Vector3.Dot(body.transform.right.normalized, body.velocity);
    }

    public override void resetState() {
      base.resetState();
      // Restarting the move timer keeps a reset car from losing at once because of time spent
      // before the reset.
      lastMoveTime = Time.time;
    }

    public override void init(bool realPlayer, Option<WorldBinding.PlayerHp> startingHealth, Option<CarInitData> carInitData, LevelNumber levelNumber) {
      // Only joints whose motor is enabled when init runs are driven; hinge joints also need
      // "wheel" in their object name, matched case-sensitively.
      wheelJoints = gameObject.GetComponentsInChildren<WheelJoint2D>().Where(c => c.useMotor).ToArray();
      hingeJoints = gameObject.GetComponentsInChildren<HingeJoint2D>().Where(c => c.useMotor && c.gameObject.name.Contains("wheel")).ToArray();
      foreach (var hinge in hingeJoints) {
        var name = hinge.gameObject.name.ToLower();
        // If several hinge names contain "left", the last one wins; the lower-speed and motorcycle
        // paths below dereference this joint, so those modes need such a hinge.
        if(name.Contains("left")) {
          leftWheelJoint = hinge;
        }
      }
      sliders = gameObject.GetComponentsInChildren<SliderJoint2D>().Where(c => c.useMotor).ToArray();

      if(lowerSpeedWhenFrontWheelNotTouching) {
        leftWheelJoint.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay
          .subscribe(gameObject, c => lastWheelLeftCollision = Time.fixedTime);
      }

      if (isMotorcycleOn && useLegacyWheelParticles) {
        mudParticles = gameObject.getComponentInChildren<ParticleSystem>(true);
        if(mudParticles) mudParticles.Play();
        leftWheelJoint.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay
        .subscribe(gameObject, c => {
          if(c.gameObject.layer == (int)unity_setting_handles.Layers.Terrain) {
            doMud = true;
          }
        });
      }

      if (realPlayer) {
        // apparently this is the easiest way to deal with "losing" a car
        var body2d = gameObject.GetComponentsInChildren<Rigidbody2D>();
        var collisionEnterObs = body2d
          .map(b => b.gameObject.EnsureComponent<Collision2DObs>().collisionEnterStay)
          .joinAll();
        // Any collision of any child rigidbody resets the counter read by the flipped-over check.
        collisionEnterObs.subscribe(gameObject, c => framesSinceRBCollision = 0);
      }

      // The base init runs after the joints and subscriptions are in place.
      base.init(realPlayer, startingHealth, carInitData, levelNumber);
    }
  }
}
