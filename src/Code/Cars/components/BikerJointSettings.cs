using System;
using AdvancedInspector;
using Assets.Code.Utils;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.components {
  [AdvancedInspector(true)]
  public class BikerJointSettings : CarComponent {
    /// <summary>
    /// Displays joint angle in inspector. 
    /// Do not make this field <see cref="System.Nullable{T}"/> 
    /// or Advanced Inspector won't display it.
    /// </summary>
    [Serializable]
    [Expandable]
    class JointSetting {
      public JointMotorTarget joint;

      // ReSharper disable once UnusedMember.Local
      // ReSharper disable once UnusedAutoPropertyAccessor.Local
      [Inspect, ReadOnly, UsedImplicitly]
      float current => joint 
        ? joint.joint 
          ? joint.joint.jointAngle 
          : 0 
        : 0;

      [Collection(typeof(TargetType))]
      public float[] targets;
    }

    enum TargetType {
      NORMAL, FORWARD, BACK
    }

    // ReSharper disable once CollectionNeverUpdated.Local
    // ReSharper disable once SuggestBaseTypeForParameter
    [SerializeField] JointSetting[] joints;

    void setJointTarget(TargetType type) {
      foreach (var j in joints) {
        j.joint.targetAngle = j.targets[(int) type];
      }
    }

    public override void fixedUpdate(float tilt) => 
      setJointTarget(
        tilt > 0.3f 
        ? TargetType.BACK 
        : (
          tilt < -0.3f 
          ? TargetType.FORWARD 
          : TargetType.NORMAL
        )
      );
  }
}
