// The game's code events: components that a trigger, button or other component runs when something happens.
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.modules.code_events.Events {
  public abstract class CodeEvent : MonoBehaviour {
    public static readonly CodeEvent[] empty = new CodeEvent[0];
    public abstract void onEvent();
  }

  // A code event told which object caused it.
  public abstract class CodeEventGameObject : MonoBehaviour {
    public static readonly CodeEventGameObject[] empty = new CodeEventGameObject[0];
    public abstract void onEvent(GameObject go);
  }

  public static class CodeEventExts {
    public static bool isSet(this CodeEvent[] events) => events != null && events.Length != 0;

    public static void invoke(this CodeEvent[] events) {
      foreach (var e in events) if (e) e.onEvent();
    }

    public static void invoke(this CodeEventGameObject[] events, GameObject go) {
      foreach (var e in events) if (e) e.onEvent(go);
    }
  }

  // Where the camera should sit relative to the car, and the time it takes to get there.
  public struct CameraOffsetData {
    public readonly Vector3 offset;
    public readonly float duration;
    public CameraOffsetData(Vector3 offset, float duration) { this.offset = offset; this.duration = duration; }
  }

  // Asks the play screen to move its camera offset.
  public class MoveCameraOffsetOverTime : CodeEvent {
    public static readonly Subject<MoveCameraOffsetOverTime> onEvent_ = new Subject<MoveCameraOffsetOverTime>();
    public Vector3 offset;
    public float duration = 1;
    public override void onEvent() => onEvent_.push(this);
  }
}
