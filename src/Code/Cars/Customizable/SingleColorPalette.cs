/*
 * Palette of one-colour entries; colors converts the serialized array, which NonEmpty requires to
 * hold entries, and unwraps the result directly.
 */
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public class SingleColorPalette : ColorPalette {
    [SerializeField, NonEmpty] SingleColorData[] _colors;
    public override NonEmpty<ColorData[]> colors { get { return _colors.toNonEmpty<ColorData>().get; } }
  }
}
