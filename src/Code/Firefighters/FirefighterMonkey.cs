/*
 * Moves a physics body through a run, hold and retreat cycle. It pushes right until the cannon
 * reports a target after half a second, then holds near that target while the cannon fires. After
 * that it turns and pushes left. FixedUpdate advances a timer that forces the retreat once
 * activeTime passes, and changeState applies the side effects of each transition just once.
 */
using UnityEngine;
using com.beltelor.LORVARELLib.Extensions;

namespace Assets.Code.Firefighters {
  class FirefighterMonkey : MonoBehaviour {
    enum State {
      RUNNING, ACTIVE, RETURNING
    }

    public float maxSpeed = 20;
    public float force = 10;
    public float activeTime = 5;
    public float brakeRatio = 1;
    public float walkDistanceFromFire = 17;

    public Rigidbody2D body;
    public FirefighterCannon cannon;

    State curState = State.RUNNING;
    float timeElapsed;
    Collider2D cannonTarget;

    // Use this for initialization
    internal void Start() {
      cannon.init(body, true);
    }

    private void changeState(State nextState) {
      if (nextState == curState) {
        return;
      }
      curState = nextState;
      switch (nextState) {
        case State.RUNNING:
          break;
        case State.ACTIVE:
          // The target is captured here so that FixedUpdate can notice when the cannon switches to
          // a different collider.
          cannonTarget = cannon.activeTarget;
          break;
        case State.RETURNING:
          var scale = transform.localScale;
          // Negating the x scale mirrors the object to face left. This runs just once, because
          // changeState returns early when the state is unchanged.
          scale.x *= -1;
          transform.localScale = scale;
          gameObject.setLayerRecursively((int) unity_setting_handles.Layers.Enemy);
          break;
      }
    }

    // Update is called once per frame
    internal void FixedUpdate() {
      timeElapsed += Time.fixedDeltaTime;
      if (timeElapsed > activeTime) {
        changeState(State.RETURNING);
      }

      if (curState == State.RUNNING) {
        goForward();

        if (cannon.activeTarget && timeElapsed > .5f) {
          changeState(State.ACTIVE);
        }

        cannon.enableCannon(false);
      } else if (curState == State.ACTIVE) {
        cannon.enableCannon(true);
        // The monkey retreats if the target is gone or is no longer the collider captured when it
        // entered ACTIVE.
        if (!cannon.activeTarget || cannon.activeTarget != cannonTarget) {
          changeState(State.RETURNING);
        } else if (cannon.activeTarget.transform.position.x - transform.position.x > walkDistanceFromFire) {
          goForward();
        } else {
          stop();
        }
      } else if (curState == State.RETURNING) {
        cannon.enableCannon(false);
        if (body.velocity.x > -maxSpeed) {
          body.AddForce(new Vector2(-force, 0));
        }
      }
    }

    private void stop() {
      // With brakeRatio 1 and a velocity of 8, this pushes with -8.
      body.AddForce(new Vector2(-body.velocity.x * brakeRatio, 0));
    }

    private void goForward() {
      if (body.velocity.x < maxSpeed) {
        body.AddForce(new Vector2(force, 0));
      }
    }
  }
}
