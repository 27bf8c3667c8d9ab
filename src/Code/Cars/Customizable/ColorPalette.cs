/*
 * Abstract palette asset whose subclasses supply a non-empty array of colour entries.
 */
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public abstract class ColorPalette : ScriptableObject {
    public abstract NonEmpty<ColorData[]> colors { get; }
  }
}
