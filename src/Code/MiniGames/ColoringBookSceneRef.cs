using System;

namespace Assets.Code.MiniGames {
  [Serializable]
  public class ColoringBookSceneRef : com.beltelor.TLPLib.Data.RuntimeSceneRefWithComponent<ColoringBookBinding> {}
}
