// The game's car part model whatever its binding's kind: the part, its colour, and unlocking it for every car.
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Cars.Customizable {
  public interface CarPartModel {
    CarPartBinding binding { get; }
    Option<ColorData> colorOpt { get; }
    void unlockPermanentlyForAllCars();
  }
}
