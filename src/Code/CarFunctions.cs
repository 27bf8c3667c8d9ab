/*
 * Offers single-step hooks that act on the current play screen or on the car it currently holds,
 * for controls, camera overrides, wheel locks, materials, fading, health, defeat and
 * flying-vehicle movement. Each hook looks up its target when called and does nothing to the game
 * when that target is absent, logging an error that names the hook and its argument. Camera hooks
 * set optional overrides on the play screen, and their reset counterparts set them back to none.
 */
using Assets.Code.Cars;
using Assets.Code.Screens;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code {
  public class CarFunctions : MonoBehaviour {
    /// <summary>
    /// Read again on every call, so hooks always act on whichever car PlayScreen holds at that
    /// moment.
    /// </summary>
    static IRxVal<Option<BaseCar>> rxCarOpt => PlayScreen.rxCarInstance;
    static Option<BaseCar> carOpt => rxCarOpt.value;

    [UsedImplicitly]
    public void setControlsActive(bool active) {
      // Looping over the option reaches its single value and returns; the error line runs only
      // when the play screen is empty.
      foreach (var level in PlayScreen.instance) {
        level.setControlsActive(active, active, active);
        return;
      }
      logPlayScreenEmptyError($"{nameof(setControlsActive)}({active})");
    }

    [UsedImplicitly]
    public void lockWheelPositions(bool locked) {
      var carOpt = CarFunctions.carOpt;
      // The log does not return; the loop after it simply runs zero times. Cars that are not
      // BaseCarWithWheels are skipped without a log.
      if(carOpt.isNone) logNoCarError($"{nameof(lockWheelPositions)}({locked})");
      foreach (var car in carOpt) (car as BaseCarWithWheels)?.lockWheelPositions(locked);
    }

    [UsedImplicitly]
    public void setMaterial(Material mat) {
      var carOpt = CarFunctions.carOpt;
      if(carOpt.isNone) logNoCarError($"{nameof(setMaterial)}({mat})");
      foreach (var car in carOpt) car.setMaterial(mat);
    }

    [UsedImplicitly]
    public void restoreMaterial() {
      var carOpt = CarFunctions.carOpt;
      if(carOpt.isNone) logNoCarError($"{nameof(restoreMaterial)}()");
      foreach (var car in carOpt) car.restoreMaterial();
    }

    [UsedImplicitly]
    public void gameOver() {
      var carOpt = CarFunctions.carOpt;
      if(carOpt.isNone) logNoCarError($"{nameof(gameOver)}()");
      // Setting lost directly is the same flag the flipped-over check in Car sets.
      foreach (var car in carOpt) car.lost = true;
    }
    
    void logError(string prefix, string error) {
      Log.d.error($"{nameof(CarFunctions)}({name}) - {prefix}: {error}");
    }

    void logNoCarError(string prefix) => logError(prefix, "no car instance found!");
    void logNoCarHpError(string prefix) => logError(prefix, "car does not have HP!");
    void logPlayScreenEmptyError(string prefix) => logError(prefix, $"{nameof(PlayScreen)} is empty!");

    
    [UsedImplicitly]
    public void setCameraMove(bool move) {
      foreach (var level in PlayScreen.instance) {
        level.moveCamera = move;
        return;
      }
      logPlayScreenEmptyError($"{nameof(setCameraMove)}({move})");
    }
    [UsedImplicitly]
    public void setCameraMoveSpeed(float speed) {
      foreach (var level in PlayScreen.instance) {
        // The speed is wrapped in Some to mark an active override; resetCameraMoveSpeed clears it
        // with none.
        level.customCameraMoveSpeed = speed.some();
        return;
      }
      logPlayScreenEmptyError($"{nameof(setCameraMoveSpeed)}({speed})");
    }
    [UsedImplicitly]
    public void resetCameraMoveSpeed() {
      foreach (var level in PlayScreen.instance) {
        level.customCameraMoveSpeed = F.none<float>();
        return;
      }
      logPlayScreenEmptyError($"{nameof(resetCameraMoveSpeed)}");
    }
    [UsedImplicitly]
    public void setCameraZoom(float value) {
      foreach (var level in PlayScreen.instance) {
        level.customCameraZoom = value.some();
        return;
      }
      logPlayScreenEmptyError($"{nameof(setCameraZoom)}({value})");
    }
    [UsedImplicitly]
    public void resetCameraZoom() {
      foreach (var level in PlayScreen.instance) {
        level.customCameraZoom = F.none<float>();
        return;
      }
      logPlayScreenEmptyError($"{nameof(resetCameraZoom)}");
    }
    [UsedImplicitly]
    public void setCameraZoomSpeed(float value) {
      foreach (var level in PlayScreen.instance) {
        level.customCameraZoomSpeed = value.some();
        return;
      }
      logPlayScreenEmptyError($"{nameof(setCameraZoomSpeed)}({value})");
    }
    [UsedImplicitly]
    public void resetCameraZoomSpeed() {
      foreach (var level in PlayScreen.instance) {
        level.customCameraZoomSpeed = F.none<float>();
        return;
      }
      logPlayScreenEmptyError($"{nameof(resetCameraZoomSpeed)}");
    }

    [UsedImplicitly]
    public void fadeOut(float time) {
      var carOpt = CarFunctions.carOpt;
      if(carOpt.isNone) logNoCarError($"{nameof(fadeOut)}({time})");
      // Cars with no maybePlayerCar are skipped without a log.
      foreach (var cpc in carOpt.flatMap(a => a.maybePlayerCar)) cpc.sprites.fadeOut(time);
    }

    [UsedImplicitly]
    public void fadeIn(float time) {
      var carOpt = CarFunctions.carOpt;
      if(carOpt.isNone) logNoCarError($"{nameof(fadeIn)}({time})");
      foreach (var cpc in carOpt.flatMap(a => a.maybePlayerCar)) cpc.sprites.fadeIn(time);
    }

    [UsedImplicitly]
    public void setHealth(int hp) {
      var carOpt = CarFunctions.carOpt;
      if(carOpt.isNone) logNoCarError($"{nameof(setHealth)}({hp})");
      foreach (var car in carOpt) {
        var health = car.healthOpt;
        if(health.isNone) logNoCarHpError($"{nameof(setHealth)}({hp})");
        // The int goes through toUIntClamped before it is stored in currentHealth.
        foreach (var h in health) h.currentHealth.value = hp.toUIntClamped();
      }
    }

    [UsedImplicitly]
    public void addHealth(int hpToAdd) {
      var carOpt = CarFunctions.carOpt;
      if(carOpt.isNone) logNoCarError($"{nameof(addHealth)}({hpToAdd})");
      // The no-HP error fires when either the car or its health is missing, so a missing car logs
      // two errors.
      carOpt.flatMap(a => a.healthOpt).voidFold(
        () => logNoCarHpError($"{nameof(addHealth)}({hpToAdd})"),
        hp => hp.addHealth(hpToAdd)
      );
    }

    [UsedImplicitly]
    public void setDragonActive(bool active) {
      var carOpt = CarFunctions.carOpt;
      var dragonOpt = carOpt.map(car => car as DragonCar);
      if(dragonOpt.isNone) logNoCarError($"{nameof(setDragonActive)}({active})");
      foreach (var dragon in dragonOpt) dragon?.setMovingActive(active);
    }
  }
}
