/*
 * Measures how far the pointer sits across a rectangular hover zone as a fraction and can drive an
 * image's alpha from it. Init maps each mouse position through a containment test and a
 * local-point conversion. changeImageAlpha subscribes to changes of that value. rotate90 switches
 * the measurement from the zone's width to its height and rotates the editor gizmo to match.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI {
  public class PointerHoverZoneBinding : MonoBehaviour, IMB_OnDrawGizmosSelected {
    // @formatter:off
    [SerializeField] Image image;
    [SerializeField] RectTransform hoverZone;
    [SerializeField] bool rotate90;
    // @formatter:on

    public void OnDrawGizmosSelected() {
      var corners = new Vector3[4];
      hoverZone.GetWorldCorners(corners);
      // GetWorldCorners yields bottom-left, top-left, top-right, bottom-right, so rotate90 shifts
      // every index by one and makes the bottom edge the gizmo's starting edge instead of the
      // left.
      var i0 = rotate90 ? 3 : 0;
      var i1 = rotate90 ? 0 : 1;
      var i2 = rotate90 ? 1 : 2;
      var i3 = rotate90 ? 2 : 3;
      // mid is the centre of the starting edge; diff runs from it across the zone, and the ray
      // shows the measured direction.
      var mid = (corners[i0] + corners[i1]) * .5f;
      var diff = corners[i2] - corners[i1];
      Gizmos.DrawSphere(mid, transform.lossyScale.x * diff.magnitude * .1f);
      Gizmos.DrawRay(mid, diff);
      Gizmos.color = Color.blue;
      Gizmos.DrawLine(corners[i0], corners[i1]);
      Gizmos.DrawLine(corners[i1], corners[i2]);
      Gizmos.DrawLine(corners[i2], corners[i3]);
      Gizmos.DrawLine(corners[i3], corners[i0]);
    }

    public class Init {
      readonly PointerHoverZoneBinding backing;
      public readonly IRxVal<float> percentageInZone;

      public Init(PointerHoverZoneBinding backing, Camera canvasCamera, IRxVal<ScreenPosition> mouse) {
        this.backing = backing;
        percentageInZone = mouse.map(m => {
          var isInside = RectTransformUtility.RectangleContainsScreenPoint(backing.hoverZone, m.position, canvasCamera);
          Vector2 local;
          if (isInside && RectTransformUtility.ScreenPointToLocalPointInRectangle(backing.hoverZone, m.position, canvasCamera, out local)) {
            // Local coordinates are relative to the zone's pivot, e.g. width 200 and local.x 50
            // give 1 - 0.25 = 0.75. The output range therefore depends on where the pivot sits.
            return 1f - ((backing.rotate90 ? local.y / backing.hoverZone.rect.height : local.x / backing.hoverZone.rect.width));
          }
          else return 0;
        });
      }

      void changeImageAlpha(float f) {
        // Skipped when no image is assigned; only alpha changes, and the colour is kept.
        if (backing.image) backing.image.color = backing.image.color.withAlpha(f);  
      }

      /// <summary>
      /// Only changed values are forwarded, so an unchanged mouse result does not rewrite the
      /// colour.
      /// </summary>
      public ISubscription changeImageAlpha(IDisposableTracker tracker) => 
        percentageInZone.changedValues().subscribe(tracker, changeImageAlpha);
    }
  }
}
