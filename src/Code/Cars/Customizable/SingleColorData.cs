/*
 * One-colour entry: applyTo gives one material to both the primary and secondary renderers, and
 * passes the same pair twice to every Spine fragment.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public sealed class SingleColorData : ColorData {
    [SerializeField] MaterialColorData _color;
    public MaterialColorData color {
      get { return _color; }
    }

    public override void applyTo(CarPartSpritesBase sprites, CarMaterialFactory materialFactory) {
      var material = materialFactory.getMaterial(_color);

      foreach (var renderer in sprites.primaryColorFragments) renderer.material = material;
      foreach (var renderer in sprites.secondaryColorFragments) renderer.material = material;

      foreach (var fragment in sprites.spineFragments) fragment.setColors(_color, _color, materialFactory);
    }
  }
}
