// The game's camera chase: the camera flies to a target and stays there, or flies back to its normal place.
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.modules.camera_chase {
  public class CameraChaseController {
    public enum ChaseState { NoChasing, Chasing, Returning }

    public ChaseState state { get; private set; } = ChaseState.NoChasing;
    Either<Transform, Vector3> target;
    float zoom, duration, elapsed;
    Vector3 from;
    bool started;

    // Flies over duration seconds to the target, whose z becomes zoom.
    public void chase(Either<Transform, Vector3> target, float duration, float zoom) {
      this.target = target;
      this.duration = duration;
      this.zoom = zoom;
      elapsed = 0;
      started = false;
      state = ChaseState.Chasing;
    }

    // Flies back over duration seconds from position to where the camera would normally be.
    public void resetChase(float duration, Vector3 position) {
      this.duration = duration;
      from = position;
      elapsed = 0;
      started = true;
      state = ChaseState.Returning;
    }

    Vector3 targetPos {
      get {
        var p = target.fold(t => t ? t.position : from, v => v);
        return new Vector3(p.x, p.y, zoom);
      }
    }

    public Vector3 getCameraPos(Vector3 cameraPos, Vector3 normalPos, float deltaTime) {
      if (!started) { from = cameraPos; started = true; }
      elapsed += deltaTime;
      var t = duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration);
      var to = state == ChaseState.Chasing ? targetPos : normalPos;
      if (t >= 1 && state == ChaseState.Returning) state = ChaseState.NoChasing;
      return Vector3.Lerp(from, to, Mathf.SmoothStep(0, 1, t));
    }
  }

  // Asks the play screen's camera to chase a transform.
  public class CameraChaseEvent : CodeEvent {
    public static readonly Subject<CameraChaseEvent> onEvent_ = new Subject<CameraChaseEvent>();
    public Transform transformToChase;
    public float duration = 1, zoom = -10;
    public override void onEvent() => onEvent_.push(this);
  }

  // Asks the play screen's camera to stop chasing.
  public class CameraResetChaseEvent : CodeEvent {
    public static readonly Subject<CameraResetChaseEvent> onEvent_ = new Subject<CameraResetChaseEvent>();
    public float duration = 1;
    public override void onEvent() => onEvent_.push(this);
  }
}
