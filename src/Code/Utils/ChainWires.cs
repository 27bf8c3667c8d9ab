/*
 * Stretches each wire transform between a point on previousObject and a point on this object. It
 * places the wire at the midpoint, aims it along the span and scales its x axis by the span
 * length. Runs on Start and from the inspector, and does nothing without previousObject.
 */
using System;
using AdvancedInspector;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Utils {
  [AdvancedInspector(true)]
  public class ChainWires : MonoBehaviour {
    [Expandable(false)]
    public Transform previousObject;

    public Data[] wires;

    void Start() {
      align();
    }

    [Inspect, UsedImplicitly]
    void align() {
      if (previousObject == null) return;

      foreach (var wire in wires) {
        var previousWorldPos = previousObject.TransformPoint(wire.otherPosition);
        var nextWorldPos = transform.TransformPoint(wire.position);

        var worldPos = previousWorldPos + ((nextWorldPos - previousWorldPos) * 0.5f);
        wire.wire.position = worldPos;
        // LookRotation points local z along the span, and the extra −90° yaw turns local x onto
        // it, because x is the axis that gets stretched.
        wire.wire.rotation = Quaternion.LookRotation(nextWorldPos - previousWorldPos) *
          Quaternion.Euler(0, -90, 0);

        var localScall = wire.wire.localScale;
        // For example, scaleX 0.5 over a span of 4 units gives an x scale of 2.
        localScall.x = (wire.scaleX * (nextWorldPos - previousWorldPos).magnitude);
        wire.wire.localScale = localScall;
      }
    }

    [Serializable]
    public class Data {
      [Expandable(false)]
      public Transform wire;
      /// <summary>
      /// position is in this object's local space, and otherPosition is in previousObject's local
      /// space.
      /// </summary>
      public Vector3 position;
      public Vector3 otherPosition;
      public float scaleX;
    }
  }
}
