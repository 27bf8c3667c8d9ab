/*
 * Wheel part type whose removable is always false.
 */
using Assets.Code.Cars;
using JetBrains.Annotations;

namespace Assets.Code.Cars.Customizable {
  public sealed class WheelType : CarPartType {
    // Wheels are always required
    public override bool removable { get { return false; } }
  }
}
