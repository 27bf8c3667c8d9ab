/*
 * Two-colour entry. applyTo gives the primary renderers the primary material and the secondary
 * renderers the secondary material. It then hands both colour pairs to every Spine fragment, which
 * applies them one frame later.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public sealed class DoubleColorData : ColorData {
    [SerializeField] MaterialColorData _primaryColor;
    public MaterialColorData primaryColor {
      get { return _primaryColor; }
    }

    [SerializeField] MaterialColorData _secondaryColor;
    public MaterialColorData secondaryColor {
      get { return _secondaryColor; }
    }

    public override void applyTo(CarPartSpritesBase sprites, CarMaterialFactory materialFactory) {
      var primaryMaterial = materialFactory.getMaterial(_primaryColor);
      var secondaryMaterial = materialFactory.getMaterial(_secondaryColor);

      foreach (var renderer in sprites.primaryColorFragments) renderer.material = primaryMaterial;
      foreach (var renderer in sprites.secondaryColorFragments) renderer.material = secondaryMaterial;

      foreach (var fragment in sprites.spineFragments) fragment.setColors(_primaryColor, _secondaryColor, materialFactory);
    }
  }
}
