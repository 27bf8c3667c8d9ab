// Stand-in for spine-unity (Spine.Unity): colour setters for skeletons and slots, and the inspector attributes.
using System;
using UnityEngine;

namespace Spine.Unity {
  public static class SkeletonExtensions {
    public static void SetColor(this Skeleton skeleton, Color color) {
      skeleton.r = color.r; skeleton.g = color.g; skeleton.b = color.b; skeleton.a = color.a;
    }

    public static void SetColor(this Slot slot, Color color) {
      slot.r = color.r; slot.g = color.g; slot.b = color.b; slot.a = color.a;
    }
  }

  // The inspector's pickers of names from a skeleton's data: the field holds the name.
  public abstract class SpineAttributeBase : PropertyAttribute {
    /// <summary>
    /// Keeps only the name prefix and the data field, read-only; spine-unity's attribute also has
    /// includeNone and fallbackToTextField.
    /// </summary>
    public readonly string startsWith, dataField;
    protected SpineAttributeBase(string startsWith, string dataField) { this.startsWith = startsWith; this.dataField = dataField; }
  }

  public class SpineAnimation : SpineAttributeBase {
    public SpineAnimation(string startsWith = "", string dataField = "") : base(startsWith, dataField) { }
  }

  public class SpineSkin : SpineAttributeBase {
    public SpineSkin(string startsWith = "", string dataField = "") : base(startsWith, dataField) { }
  }

  public class SpineSlot : SpineAttributeBase {
    public readonly bool containsBoundingBoxes;
    public SpineSlot(string startsWith = "", string dataField = "", bool containsBoundingBoxes = false) : base(startsWith, dataField) {
      this.containsBoundingBoxes = containsBoundingBoxes;
    }
  }

  public class SpineAtlasRegion : PropertyAttribute {
    public readonly string atlasAssetField;
    public SpineAtlasRegion(string atlasAssetField = "") { this.atlasAssetField = atlasAssetField; }
  }
}
