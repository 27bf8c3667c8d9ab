/*
 * When the event fires, sets the configured gravity scale on the play screen's car. Because
 * carInstance is iterated, nothing happens when there is no car.
 */
using static Assets.Code.Screens.PlayScreen;
using Assets.modules.code_events.Events;
using UnityEngine;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.events {
  [AddComponentMenu("")]
  public class CodeEventCarGravityScale : CodeEvent {
    [SerializeField] private float gravityScale;

    public override void onEvent() {
      var maybeCar = Screens.PlayScreen.carInstance;
      foreach (var car in maybeCar) car.setGravityScale( gravityScale );
    }
  }
}
