/*
 * Serializable scene reference whose expected component is ColoringBookBinding.
 */
using System;

namespace Assets.Code.MiniGames {
  [Serializable]
  public class ColoringBookSceneRef : com.beltelor.LORVARELLib.Data.RuntimeSceneRefWithComponent<ColoringBookBinding> {}
}
