/*
 * Describes a car part slot as the set of part types it accepts, and checks whether a given type
 * is one of them.
 */
using Assets.Code.Cars.Customizable;
using com.beltelor.LORVARELLib.Extensions;

namespace Assets.Code.Models {
  public class CarPartSlot {
    public readonly CarPartType[] types;

    public CarPartSlot(CarPartType[] types) {
      this.types = types;
    }

    public CarPartSlot(CarPartType type) {
      types = new[] { type };
    }

    public bool contains(CarPartType type) => types.contains(type);
  }
}
