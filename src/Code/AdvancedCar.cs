// The game's trick car: besides driving it counts flips, and keeps a perfect run until its rider's
// head hits something or the car dies.
using Assets.Code.Screens;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code {
  public class AdvancedCar : Car {
    readonly IRxRef<bool> _perfectRun = RxRef.a(true);
    readonly IRxRef<float> _tilt = RxRef.a(0f);

    public IRxVal<bool> perfectRun => _perfectRun;
    // The tilt input of the last physics step.
    public IRxVal<float> tilt => _tilt;

    public void initAdvanced(IRxVal<PlayScreen.PlayState> playState) {
      _perfectRun.value = true;
      headHit.subscribe(gameObject, _ => _perfectRun.value = false);
      playState.subscribe(gameObject, state => {
        if (state == PlayScreen.PlayState.REVIVING || state == PlayScreen.PlayState.LOST) _perfectRun.value = false;
      });
    }

    protected override void updatePhysicsInner(DriveMode driveMode, float tilt, bool wheelsInAir) {
      _tilt.value = tilt;
      base.updatePhysicsInner(driveMode, tilt, wheelsInAir);
    }

    public AdvancedCarLevelData toLevelCompletedData() =>
      new AdvancedCarLevelData((uint) backflips.value, (uint) frontflips.value, perfectRun.value);
  }
}
