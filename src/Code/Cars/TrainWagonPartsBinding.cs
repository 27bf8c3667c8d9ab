/*
 * Recolors a wagon from the TrainColorsBinding found under the given CarSprites, giving each
 * renderer group its matching material. If both the first-wagon body sprites and the colors'
 * prefab are set, it hides the existing body and instantiates the prefab under the same parent at
 * local origin. Without the binding it logs an error and changes nothing.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars {
  public class TrainWagonPartsBinding : MonoBehaviour {
    [NotNull] [SerializeField] private SpriteRenderer[] wheels, wheelProtection, bigRoof;
    [NotNull] [SerializeField] private SpriteRenderer[] door, frame, halfWall, box, smallRoof, trunk;
    [SerializeField] private UnityOptionGameObject firstWagonBodySprites;

    public void paintTrainWagonParts(CarSprites carSprites) {
      var trainColorBinding = F.opt(carSprites.gameObject.GetComponentInChildren<TrainColorsBinding>());

      if (trainColorBinding.isSome) {
        var colors = trainColorBinding.get;
        
        setMaterials(bigRoof, colors.bigRoof);
        setMaterials(box, colors.box);
        setMaterials(door, colors.door);
        setMaterials(frame, colors.frame);
        setMaterials(halfWall, colors.halfWall);
        setMaterials(smallRoof, colors.smallRoof);
        setMaterials(trunk, colors.trunk);
        setMaterials(wheelProtection, colors.wheelProtection);
        setMaterials(wheels, colors.wheels);

        // Runs only when both options hold a value; the original body stays in place, only
        // deactivated.
        foreach (var spritesPrefab in this.firstWagonBodySprites.value) {
          foreach (var prefab in colors.firstWagonBodySpritesPrefab.value) {
            var parent = spritesPrefab.transform.parent;
            spritesPrefab.SetActive(false);
            var go = Instantiate(prefab, parent, false);
            go.transform.localPosition = Vector3.zero;
            go.SetActive(true);
          }
        }
      }
      else Log.d.error($"{nameof(TrainColorsBinding)} is not found on {nameof(CarSprites)}");
    }

    private static void setMaterials(IEnumerable<SpriteRenderer> renderers, Material material) {
      foreach (var renderer in renderers)
        renderer.material = material;
    }
  }
}
