/*
 * Paints every configured renderer entry with one color.
 */
using Assets.Code.Screens;
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.MiniGames {
  public class Colorable : MonoBehaviour {
    [SerializeField, NotNull, NonEmpty] private ColoringScreenBinding.UnityEitherRenderers[] renderers;

    public void setColor(Color color) {
      foreach (var r in renderers) {
        var either = r.value;
        // Each entry holds one of two renderer kinds: left entries get the color through their
        // material, right entries through their own color property.
        if (either.isLeft) either.__unsafeGetLeft.material.color = color;
        else either.__unsafeGetRight.color = color;
      }
    }
  }
}
