/*
 * At start, gives each listed slot the same color, then runs the renderer's LateUpdate once so the
 * mesh shows it at once.
 */
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.Spine {
  [RequireComponent(typeof(SkeletonRenderer))]
  public class SpineMultipleSlotColor : MonoBehaviour {
    public Color color = Color.white;
    [SpineSlot("", "", false)] public string[] targetSlot;

    void Start() {
      var renderer = GetComponent<SkeletonRenderer>();
      foreach (var slotName in targetSlot) {
        var slot = renderer.skeleton.FindSlot(slotName);
        slot.SetColor(color);
      }

      renderer.LateUpdate();
    }
  }
}
