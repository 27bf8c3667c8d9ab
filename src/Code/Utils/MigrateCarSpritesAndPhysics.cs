/*
 * Editor helper whose inspector button shifts every direct child of each listed car sprite upward
 * by yPosChange in local space.
 */
using AdvancedInspector;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;

namespace Assets.Code.Utils {
  public class MigrateCarSpritesAndPhysics : MonoBehaviour {
    [SerializeField]
    private Transform[] carSprites;

    [SerializeField]
    private float yPosChange = 0.69f;

          [Inspect]
          private void changePositions() {
            foreach (var parentSprite in carSprites) {
              foreach (Transform sprite in parentSprite) {
                // Each run shifts again: a child at y 0.1 goes to 0.79, then 1.48.
                sprite.localPosition =
                  sprite.localPosition.withY(sprite.localPosition.y + yPosChange);
              }
            }
          }
  }
}
