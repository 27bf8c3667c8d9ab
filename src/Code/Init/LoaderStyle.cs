/*
 * A Unity asset, creatable from the editor's Create menu, holding the loading bar's graphic style.
 */
using UnityEngine;
using com.beltelor.LORVARELLib.Utilities;

namespace Assets.Code.Init {
  [CreateAssetMenu(menuName = "Loader Style")]
  [AdvancedInspector.AdvancedInspector(true)]
  public class LoaderStyle : ScriptableObject {
    public GraphicStyle loadingBarStyle;
  }
}
