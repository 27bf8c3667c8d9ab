/*
 * Coroutine that brakes a 2D body's horizontal motion over breakingDuration seconds. It caps the x
 * speed under a limit that falls linearly to zero, and keeps the direction and the vertical speed.
 */
using System.Collections;
using UnityEngine;

public class RigidBody2DUtils {
  public static IEnumerator breakRoutineV2(
    Rigidbody2D body, float breakingDuration
  ) {
    var yielder = new WaitForFixedUpdate();
    yield return yielder;

    var start = Time.time;
    var end = start + breakingDuration;
    var startSpeed = Mathf.Abs(body.velocity.x);
    while (Time.time < end) {
      // The arguments are reversed so that progress runs from 1 to 0; for example, with a start
      // speed of 10 and a duration of 2, the cap after 0.5 s is 7.5.
      var progress = Mathf.InverseLerp(end, start, Time.time);
      var allowedSpeed = startSpeed * progress;
      var currentSpeed = Mathf.Abs(body.velocity.x);
      if (currentSpeed > allowedSpeed) {
        body.velocity = new Vector2(
          Mathf.Sign(body.velocity.x) * allowedSpeed, body.velocity.y
        );
      }
      yield return yielder;
    }
  }
}
