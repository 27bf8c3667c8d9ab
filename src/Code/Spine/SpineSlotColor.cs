/*
 * At start, colors one named slot and runs the renderer's LateUpdate once so the mesh shows the
 * color at once.
 */
using Spine.Unity;
using UnityEngine;

namespace Assets.Code.Spine {
  [RequireComponent(typeof(SkeletonRenderer))]
  public class SpineSlotColor : MonoBehaviour {
    public Color color = Color.white;
    [SpineSlot("", "", false)] public string targetSlot;

    void Start() {
      var renderer = GetComponent<SkeletonRenderer>();
      var slot = renderer.skeleton.FindSlot(targetSlot);
      slot.SetColor(color);
      renderer.LateUpdate();
    }
  }
}
