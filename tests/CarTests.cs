using Assets.Code;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using Xunit;
using static Assets.Code.BaseCar.DriveMode;

/// <summary>The player's car, driven each physics step by its input as the play screen drives it.</summary>
public class CarTests : LevelTest {
  public class Driver : MonoBehaviour {
    public BaseCar car;
    public BaseCar.DriveMode mode;
    void FixedUpdate() => car.updatePhysics(mode, 0);
  }

  /// <summary>How far (x) the car's body and its left wheel go in a second, and the wheel's spin (degrees a second).</summary>
  static (float body, float wheel, float spin) drive(BaseCar.DriveMode mode) {
    Host.reset();
    Physics2D.gravity = Vector2.zero; // on flat ground
    var car = Object.Instantiate(Player.Cars.car());
    car.init(true, Option<WorldBinding.PlayerHp>.None, Option<BaseCar.CarInitData>.None, new LevelNumber(1));
    var driver = new GameObject("driver").AddComponent<Driver>();
    (driver.car, driver.mode) = (car, mode);
    float x = car.body.position.x, wx = car.leftWheel.position.x;
    Host.stepSeconds(1);
    return (car.body.position.x - x, car.leftWheel.position.x - wx, car.leftWheel.angularVelocity);
  }

  [Fact]
  public void gasDrivesTheCarForwardAndSpinsItsWheelsBrakeOrNothingDoesNot() {
    var gas = drive(AccelerateForward);
    Assert.True(gas.body > 1 && gas.wheel > 1, $"{gas}");
    Assert.True(gas.spin < -100, $"{gas}");
    Assert.True(drive(AccelerateBackward).body < 0);
    Assert.Equal(0, drive(Nothing).body, 3);
  }
}
