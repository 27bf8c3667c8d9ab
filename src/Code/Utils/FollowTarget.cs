/*
 * Moves this object onto a target's position on the selected axes, and optionally onto its
 * rotation, in FixedUpdate or Update as chosen. The target is either an assigned Transform or the
 * body of the player car taken from PlayScreen.
 */
using Assets.Code.Screens;
using AdvancedInspector;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;

namespace Assets.Code.Utils {
  [AdvancedInspector(true)]
  public class FollowTarget : MonoBehaviour {
    public enum TargetType {
      TRANSFORM, PLAYER_CAR
    }

    public enum UpdateType {
      FIXED_UPDATE, UPDATE
    }

    public TargetType targetType = TargetType.TRANSFORM;
    public UpdateType type = UpdateType.FIXED_UPDATE;
    /// <summary>
    /// Shown in the inspector only while targetType is TRANSFORM.
    /// </summary>
    [Inspect("targetIsTransform"), Expandable(false)]
    public Transform target;
    public bool x;
    public bool y;
    public bool z;
    public bool rotation;

    private bool targetIsTransform => targetType == TargetType.TRANSFORM;
    /// <summary>
    /// Cached player car body; Unity's destroyed-object check on it makes the lookup run again
    /// after that body is destroyed.
    /// </summary>
    private Transform baseCarTransform;

    internal void FixedUpdate() {
      if (type == UpdateType.FIXED_UPDATE) {
        follow();
      }
    }

    internal void Update() {
      if (type == UpdateType.UPDATE) {
        follow();
      }
    }

    private void follow() {
      Transform t;
      switch (targetType) {
        case TargetType.PLAYER_CAR:
          if (!baseCarTransform)
            t = baseCarTransform = PlayScreen.carInstance.fold((Transform) null, car => car.body.transform);
          else
            t = baseCarTransform;
          break;
        case TargetType.TRANSFORM:
        default:
          t = target;
          break;
      }
      // Unity's bool check covers both a missing and a destroyed target; in either case nothing
      // moves this call.
      if (!t) return;

      var p_co = transform.position;
      var b_co = t.position;

      if (x) p_co.x = b_co.x;
      if (y) p_co.y = b_co.y;
      if (z) p_co.z = b_co.z;

      transform.position = p_co;

      if (rotation) {
        transform.rotation = t.rotation;
      }
    }
  }
}
