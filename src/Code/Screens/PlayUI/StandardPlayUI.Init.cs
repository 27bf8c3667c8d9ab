// The game's standard play overlay: its go zone drives the car forward, its tilt module tilts it,
// its health bar shows the car's health and its place moves up while a banner shows.
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using Assets.modules.code_events.Events;
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
  public partial class StandardPlayUI {
    public partial class Init {
      /// <summary>
      /// Wires the go control, tilt, health bar, back button and banner offset to the backing
      /// components.
      /// </summary>
      public Init(StandardPlayUI backing, StandardPlayUIConstructorParams p)
        : base(backing, p.car, p.graphicStyleOpt, p.pausePanel, p.actionsEnabled) {
        this.backing = backing;
        tiltActive = p.tiltEnabled;
        actionsActive = p.actionsEnabled;

        ControllerUIHelpers.enableImages(backing.gameObject, p.goEnabled, backing.goControllerImages);
        // Turning go off also disables its touch zone and hides its button image.
        p.goEnabled.subscribe(backing.gameObject, enabled => {
          backing.goZone.enabled = enabled;
          backing.goButtonImageGO.SetActive(enabled);
        });
        // Presses come from the go zone or any of the three player actions; isActive checks
        // goEnabled at the time of the press.
        go = new PlayUIButton(
          backing, new[] { backing.goZone.gameObject },
          new[] { InputController.playerActions.rightTrigger, InputController.playerActions.a, InputController.playerActions.upKey },
          isActive: () => p.goEnabled.value
        );
        go.onDown.subscribe(backing.gameObject, _ => backing.goPressed.invoke());
        go.onUp.subscribe(backing.gameObject, _ => backing.goReleased.invoke());

        // True from press until release, starting false.
        var forward = go.onDown.map(_ => true).join(go.onUp.map(_ => false)).toRxVal(false);
        // Tilt counts only while not paused and tilt is enabled; without a tilt module the tilt
        // stays 0.
        var tilt = createTilt(
          backing, backing.tiltPrefab, p.tiltEnabled,
          () => _pauseState.value != PauseState.PAUSED && p.tiltEnabled.value, uiPositionTransform
        ).map(i => i.outputRx).getOrElse(RxVal.a(0f));
        // Every change of either value rebuilds the input the car reads.
        forward.zip(tilt, (f, t) => new CarInput(BaseCar.driveMode(f, false), t))
          .subscribe(backing.gameObject, input => _carInput = input);

        foreach (var healthBar in backing.healthBar.value) {
          healthBar.setActive(p.hpOpt.isSome);
          foreach (var hp in p.hpOpt) healthBar.init(hp);
        }
        // Health given but no health bar to show it is logged as an error.
        if (p.hpOpt.isSome && backing.healthBar.value.isNone) Log.d.error(initErrorMsg("healthBar"));
        foreach (var back in backing.backButtonOpt.value) back.enable();

        // The rest position is taken once, so the offset is added to it and never accumulates,
        // e.g. a banner offset of 50 moves up 50 and back.
        var uiPosition = uiPositionTransform.localPosition;
        p.moveGUIUp.subscribe(backing.gameObject, up =>
          uiPositionTransform.localPosition = uiPosition + (up ? Vector3.up * backing.bannerOffsetY : Vector3.zero)
        );
      }
    }
  }
}
