// Stand-in for the maker's library: a sorting layer and order kept as an asset (Components.sorting_layer), and handles to a sorting layer (ResourceReference) and a layer (Data).
using UnityEngine;

namespace com.beltelor.LORVARELLib.Components.sorting_layer {
  public class SortingLayerReference : ScriptableObject {
    [SerializeField] int _sortingLayer, _orderInLayer;
    public int sortingLayer => _sortingLayer;
    public int orderInLayer => _orderInLayer;

    public void applyTo(Canvas canvas) {
      canvas.overrideSorting = true;
      canvas.sortingLayerID = sortingLayer;
      canvas.sortingOrder = orderInLayer;
    }
  }
}

namespace com.beltelor.LORVARELLib.ResourceReference {
  public class UnitySortingLayer {
    public readonly int id;
    public UnitySortingLayer(int id) { this.id = id; }
    public static explicit operator int(UnitySortingLayer l) => l.id;
    public override string ToString() => $"SortingLayer({id})";
  }
}

namespace com.beltelor.LORVARELLib.Data {
  public class UnityLayer {
    public readonly int index;
    public UnityLayer(int index) { this.index = index; }
    public int mask => 1 << index;
    public static implicit operator int(UnityLayer l) => l.index;
    public override string ToString() => $"Layer({index})";
  }
}
