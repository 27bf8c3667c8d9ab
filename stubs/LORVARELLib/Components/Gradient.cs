// Stand-in for the maker's library (com.beltelor.LORVARELLib.Components.gradient): UI effects that tint a graphic with a vertical gradient and draw a wide outline.
using UnityEngine;
using UnityEngine.UI;

namespace com.beltelor.LORVARELLib.Components.gradient {
  public class GradientMultiply : MonoBehaviour {
    public Color topColor = Color.white, bottomColor = Color.white;
  }

  public class SuperOutline : Outline {
    public int count = 1;
  }
}
