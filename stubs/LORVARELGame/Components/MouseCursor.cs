// Stand-in for the maker's game framework (com.beltelor.LORVARELGame.Components.MouseCursor): the controller-driven cursor.
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.Components.MouseCursor {
  public class ControllerMouseCursor : MonoBehaviour {
    public class Init {
      public readonly IRxRef<bool> enabled = RxRef.a(false);
      // No controller moves it here, so it rests at the screen's centre.
      public readonly IRxVal<ScreenPosition> cursorPosition =
        RxVal.cached(new ScreenPosition(new Vector2(Screen.width / 2f, Screen.height / 2f)));

      public Init(ControllerMouseCursor backing, IRxRef<Canvas> canvas, int sortingLayer) {
        // It shows only while wanted and a controller is connected; none ever is here.
        enabled.zip(ControllerIsConnected.isConnected, F.and2)
          .subscribe(NoOpDisposableTracker.instance, on => backing.gameObject.SetActive(on));
      }
    }
  }
}
