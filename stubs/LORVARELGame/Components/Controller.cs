// Stand-in for the maker's game framework (com.beltelor.LORVARELGame.Components.Controller): game controller input; no controller is ever connected.
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Reactive;
using InControl;

namespace com.beltelor.LORVARELGame.Components.Controller {
  public static class ControllerIsConnected {
    public static readonly IRxVal<bool> isConnected = RxVal.cached(false);
  }

  public static class InputController {
    public enum Trigger : byte { NEGATIVE, POSITIVE }

    // Controller buttons; the arrow, zero and escape keys also drive the actions named after them.
    public class PlayerActions {
      public readonly PlayerAction
        a = action("a"), b = action("b"), x = action("x"), y = action("y"),
        left = action("left", Key.LeftArrow), right = action("right", Key.RightArrow),
        upKey = action("upKey", Key.UpArrow), downKey = action("downKey", Key.DownArrow),
        zeroKey = action("zeroKey", Key.Key0, Key.Pad0),
        leftTrigger = action("leftTrigger"), rightTrigger = action("rightTrigger"),
        back = action("back", Key.Escape), reset = action("reset");

      static PlayerAction action(string name, params Key[] keys) {
        var a = new PlayerAction(name);
        a.AddDefaultBinding(keys);
        return a;
      }
    }

    public static readonly PlayerActions playerActions = new PlayerActions();
    public static readonly IList<Trigger> triggersList = new[] { Trigger.NEGATIVE, Trigger.POSITIVE };

    // Triggers come only from a controller, and none is connected.
    public static IObservable<Trigger> track(IList<Trigger> triggers) => Observable<Trigger>.empty;
  }
}
