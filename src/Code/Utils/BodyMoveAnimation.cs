/*
 * Shifts a Rigidbody2D by a constant velocity each physics step by assigning its position
 * directly, instead of through MovePosition or forces.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets.Code.Utils {
  [RequireComponent(typeof(Rigidbody2D))]
  public class BodyMoveAnimation : MonoBehaviour {
    Rigidbody2D body;
    [SerializeField] Vector2 movement = Vector2.right;

    void Start() {
      body = GetComponent<Rigidbody2D>();
    }

    void FixedUpdate() {
      body.position += movement * Time.fixedDeltaTime;
    }
  }
}
