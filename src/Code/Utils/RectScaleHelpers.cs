using System;
using UnityEngine;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Logger;

namespace Assets.Code.Utils {
  /// <summary>
  /// Scales a transform so its content rect fits inside a parent rect with its aspect ratio kept,
  /// then centres it or pushes it against one parent edge and moves it and its children to the UI
  /// layer.
  /// </summary>
  public static class RectScaleHelpers {
    public static void fitRescaleUIElement(
      Rect parentRect,
      Rect itemCalculatedRect,
      Transform scalableItem,
      Alignment alignment = Alignment.Center
    ) {
      var widthRelation = itemCalculatedRect.width / parentRect.width;
      var heightRelation = itemCalculatedRect.height / parentRect.height;
      // The tighter axis decides. For a 10×10 parent and a 20×5 item, the width ratio is 2 and the
      // height ratio is 0.5, so relation is 0.5 and the item becomes 10×2.5.
      var relation = 1f / Math.Max(heightRelation, widthRelation);
      
      // Multiplies the current scale, so the rects must describe the item at its current scale,
      // and repeated calls compound.
      scalableItem.localScale *= relation;

      var offsetPosition = calculateOffset(parentRect, itemCalculatedRect, relation, alignment);

      // Shifts the scaled item's centre onto the parent origin, then adds the alignment offset.
      scalableItem.localPosition = -itemCalculatedRect.center * relation + offsetPosition;
      scalableItem.gameObject.setLayerRecursively((int) unity_setting_handles.Layers.UI);
    }

    private static Vector2 calculateOffset(
      Rect parentRect,
      Rect itemCalculatedRect,
      float scaleFactor,
      Alignment alignment
    ) {
      // Returns the coordinates of offset from the center to scale up/down
      // the object that is scaled to fit the parent.
      // axis — specific directional vector (up, left, etc...)
      // parentValue — parent rectangle border value (height, width, etc...)
      // itemValue — children rectangle border value (height, width, etc...)
      Vector2 edgeOffset(Vector2 axis, float parentValue, float itemValue) =>
        axis * (parentValue / 2 - itemValue / 2 * scaleFactor);

      // Only one axis is offset; the other stays centred.
      switch (alignment) {
        // With the example above, Bottom gives down × (10/2 − 5/2 × 0.5) = (0, −3.75), which puts
        // the item's bottom edge at −5, the parent's bottom edge.
        case Alignment.Bottom:
          return edgeOffset(Vector2.down, parentRect.height, itemCalculatedRect.height);
        case Alignment.Top:
          return edgeOffset(Vector2.up, parentRect.height, itemCalculatedRect.height);
        case Alignment.Left:
          return edgeOffset(Vector2.left, parentRect.width, itemCalculatedRect.width);
        case Alignment.Right:
          return edgeOffset(Vector2.right, parentRect.width, itemCalculatedRect.width);
        case Alignment.Center:
          return Vector2.zero;
        default:
          // An unrecognised value is logged and falls back to centred placement.
          Log.d.error($"Unknown alignment {alignment}");
          return Vector2.zero;
      }
    }

    public enum Alignment : byte {
      Center = 0,
      Top = 1,
      Bottom = 2,
      Left = 3,
      Right = 4,
    }
  }
}
