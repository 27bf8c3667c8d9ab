/*
 * Block sprite tinter that adds itself to the manager's static set while enabled and removes
 * itself when disabled. The manager sets its colour from the player's distance.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Blocks {
  class BlockLight : MonoBehaviour, IMB_OnEnable, IMB_OnDisable {
    [SerializeField, NotNull] SpriteRenderer[] sprites;
    [SerializeField] Color baseColor;

    public void OnEnable() => BlockLightManager.blockLights.Add(this);

    public void OnDisable() => BlockLightManager.blockLights.Remove(this);

    public void colorBlockSprites(Vector3 carPos, Gradient gradient, float lightDistance) {
      // The gradient colour is multiplied component by component by baseColor, then applied to
      // every listed sprite.
      var color = gradient.Evaluate(getGradientValue(carPos, lightDistance)) * baseColor;
      foreach (var spriteRenderer in sprites)
        spriteRenderer.color = color;
    }

    float getGradientValue(Vector3 lightSource, float lightDistance) {
      var distance = Vector2.Distance(transform.position, lightSource);

      // Maps distance onto 0..1. A distance of 3 with lightDistance 6 gives 0.5, and anything at
      // lightDistance or farther is clamped to 1.
      return Mathf.Min(distance / lightDistance, 1);
    }
  }
}
