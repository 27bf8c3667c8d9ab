// The game's car customisation tabs: the tab of the customisation screen that lists a part type.
namespace Assets.Code.Cars.Customizable {
  public enum CarPartSelectionTab { Accessories, Wheels, Body, Character, VisualEffects }
}
