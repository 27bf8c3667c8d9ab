/*
 * Each physics step, it drives a hinge joint's motor toward targetAngle: at full maxSpeed when far
 * away, slowing linearly within lerpThreshold degrees.
 */
using UnityEngine;

namespace Assets.Code.Utils {
  [RequireComponent(typeof(HingeJoint2D))]
  public class JointMotorTarget : MonoBehaviour {
    public float targetAngle = 0f;
    public float maxSpeed = 50f;
    public float lerpThreshold = 20f;
    public HingeJoint2D joint;

    public void Start() {
      if (joint == null) joint = GetComponent<HingeJoint2D>();
      joint.useMotor = true;
    }

    public void FixedUpdate() {
      var toTarget = joint.jointAngle - targetAngle;

      // Example: joint at 30, target 20, threshold 20 gives toTarget 10 and speed 0.5, negated to
      // -25 with maxSpeed 50.
      var speed = Mathf.Clamp01(Mathf.Abs(toTarget) / lerpThreshold);
      if (toTarget > 0f) speed = -speed;

      var motor = joint.motor;
      motor.motorSpeed = speed * maxSpeed;
      joint.motor = motor;
    }
  }
}
