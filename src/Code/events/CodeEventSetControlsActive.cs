/*
 * When the event fires, passes three serialized flags to the current play screen to enable or
 * disable its go, tilt and action controls.
 */
using static Assets.Code.Screens.PlayScreen;
using static Assets.Code.Screens.PlayScreen.Init;
using Assets.modules.code_events.Events;
using UnityEngine;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.events {
  [AddComponentMenu("")]
  public class CodeEventSetControlsActive : CodeEvent {

    [SerializeField] private bool goEnabled;
    [SerializeField] private bool tiltEnabled;
    [SerializeField] private bool actionsEnabled;

    public override void onEvent() {
      var maybeLevelInit = Screens.PlayScreen.instance;
      // The instance is iterated, so the call is skipped when no play screen exists.
      foreach (var level in maybeLevelInit) level.setControlsActive( goEnabled, tiltEnabled, actionsEnabled );
    }
  }
}
