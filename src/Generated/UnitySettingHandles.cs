// The game's generated handles to its Unity project settings: layers, sorting layers and tags.
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.ResourceReference;

namespace unity_setting_handles {
  /// <summary>
  /// Each handle wraps a layer index from the project settings. Indices 1–3 and 6–7 have no handle
  /// here.
  /// </summary>
  public static class Layers {
    public static readonly UnityLayer
      Default = new UnityLayer(0), Water = new UnityLayer(4), UI = new UnityLayer(5),
      Body = new UnityLayer(8), Wheel = new UnityLayer(9), Terrain = new UnityLayer(10),
      Background = new UnityLayer(11), Biker_Cage = new UnityLayer(12), Enemy = new UnityLayer(13),
      Enemy_Wheel = new UnityLayer(14), Menu = new UnityLayer(15);
  }

  /// <summary>
  /// The sorting layer handles are numbered 0 to 2 in the order declared.
  /// </summary>
  public static class SortingLayers {
    public static readonly UnitySortingLayer
      Default = new UnitySortingLayer(0), Car = new UnitySortingLayer(1), Foreground = new UnitySortingLayer(2);
  }

  public static class Tags {
    /// <summary>
    /// Unity compares tags by their exact text, so these strings have to match the project's tags,
    /// including case.
    /// </summary>
    public const string
      Targetable = "Targetable", coin = "coin", fire = "fire", mud = "mud",
      skateboard_obstacle = "skateboard_obstacle";
  }
}
