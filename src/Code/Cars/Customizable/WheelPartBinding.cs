/*
 * Binds a wheel part to its WheelType; type returns the same object as specificType, seen as the
 * base CarPartType.
 */
using Assets.Code.Cars;
using com.beltelor.LORVARELLib.Extensions;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public class WheelPartBinding : CarPartBinding {
    #region Unity fields

    [SerializeField, NotNull] WheelType _type;

    #endregion
    public WheelType specificType { get { return _type; } }

    public override CarPartType type { get { return specificType; } }
  }
}
