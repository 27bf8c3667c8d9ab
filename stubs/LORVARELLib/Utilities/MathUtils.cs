// Stand-in for the maker's library (com.beltelor.LORVARELLib.Utilities, com.beltelor.LORVARELLib): maths and pointer input helpers.
using UnityEngine;

namespace com.beltelor.LORVARELLib.Utilities {
  public static class MathUtils {
    // value moved from the range [from1, to1] to the same place in [from2, to2] (not clamped).
    public static float remap(float value, float from1, float to1, float from2, float to2) =>
      (value - from1) / (to1 - from1) * (to2 - from2) + from2;
    // a modulo b, never negative.
    public static int modPositive(int a, int b) => (a % b + b) % b;
  }
}

namespace com.beltelor.LORVARELLib {
  public static class InputUtils {
    public static class Pointer {
      // A touch or the main mouse button went down this frame.
      public static bool isDown => Input.GetMouseButtonDown(0);
    }
  }
}
