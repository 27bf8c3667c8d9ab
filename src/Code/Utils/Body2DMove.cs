/*
 * Moves a Rigidbody2D at a constant velocity in units per second and turns it at rotationSpeed
 * degrees per second, using MovePosition and MoveRotation each physics step.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.Utils {
  [RequireComponent(typeof(Rigidbody2D))]
  public class Body2DMove : MonoBehaviour {
    Rigidbody2D body;
    [SerializeField] Vector2 movement = Vector2.right;
    [SerializeField] float rotationSpeed = 0;

    void Start() {
      body = GetComponent<Rigidbody2D>();
    }

    void FixedUpdate() {
      // A zero vector skips the call, so the body is not driven when movement is disabled.
      if (movement.x != 0 || movement.y != 0) {
        body.MovePosition(body.position + movement * Time.fixedDeltaTime);
      }
      if (rotationSpeed != 0) {
        body.MoveRotation(body.rotation + rotationSpeed * Time.fixedDeltaTime);
      }
    }
  }
}
