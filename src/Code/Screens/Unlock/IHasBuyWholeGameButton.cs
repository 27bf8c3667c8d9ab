// A screen with a button that buys all of the game's content.
using com.beltelor.LORVARELLib.Components;

namespace Assets.Code.Screens.Unlock {
  public interface IHasBuyWholeGameButton {
    UIClickForwarder buyAllContent { get; }
    bool buyAllContentActive { get; set; }
    bool buyAllContentHasPrice { get; }
  }
}
