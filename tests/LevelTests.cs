using System.Linq;
using Assets.Code;
using Assets.Code.Screens;
using Player;
using UnityEngine;
using Xunit;
using static TestUtil;

/// <summary>A level's coin, death, health, revive, brake and tilt, as a child plays them from the start screen.</summary>
public class LevelTests {

  static (Run run, BaseCar car, PlayScreen.Init.LevelInit level) play() {
    var run = Run.start();
    foreach (var name in new[] { "agree", "confirm", "start" }) Assert.True(run.click(name), $"{name} on {run.openScreen}");
    Assert.Equal("play", run.openScreen);
    return (run, PlayScreen.carInstance.__unsafeGetValue, PlayScreen.instance.__unsafeGetValue);
  }

  [Fact]
  public void drivingThroughACoinTakesItAndTheLevelCountsIt() {
    var (_, car, level) = play();
    var coin = active("coin");
    Host.trigger(coin, car.body.gameObject);
    Assert.False(coin.activeSelf);
    Host.trigger(car.body.gameObject, GameObject.Find("Level/Finish"));
    Host.stepSeconds(1);
    Assert.Equal(1, level.finished.value.get.coins);
  }

  // Ads never fill, so the revive popup has no ad to offer: the child sees the level failed.
  [Fact]
  public void theCarDrivingIntoADeathZoneFailsTheLevel() {
    var (run, car, _) = play();
    Host.trigger(active("deathZone"), car.body.gameObject);
    Host.stepSeconds(0.3f);
    Assert.StartsWith("finishScreen", run.openScreen);
    Assert.True(active("failedScreen"));
    Assert.Contains(Host.allObjects(), g => g.name == "revivePopup(Clone)");
    Assert.Null(active("revivePopup(Clone)"));
    continueToWorlds(run);
  }

  // Continue on the failed screen goes back to the worlds.
  static void continueToWorlds(Run run) {
    Assert.True(run.click("continueOnLose"));
    Assert.Equal("worldSelect", run.openScreen);
  }

  static int fullBlocks() => active("healthBar").transform.Find("blocksParent").GetComponentsInChildren<UnityEngine.UI.Image>().Count(i => i.fillAmount == 1);

  // Each hit of the spikes empties a block of the health bar; with none left the car dies.
  [Fact]
  public void spikesTakeTheCarsHealthUntilTheLevelFails() {
    var (run, car, _) = play();
    Assert.Equal(2, fullBlocks());
    var spikes = active("spikes");
    Host.triggerStay(spikes, car.body.gameObject);
    Host.step(2);
    Assert.Equal(1, fullBlocks());
    Host.stepSeconds(0.25f);
    Host.triggerStay(spikes, car.body.gameObject);
    Host.stepSeconds(0.3f);
    Assert.Equal(0u, car.healthOpt.get.currentHealth.value);
    Assert.StartsWith("finishScreen", run.openScreen);
    Assert.True(active("failedScreen"));
    continueToWorlds(run);
  }

  [Fact]
  public void releasingGoBrakesTheWheels() {
    var (_, car, _) = play();
    var go = active("goZone");
    var wheel = ((BaseCarWithWheels) car).rightWheel;
    Assert.True(Host.press(go));
    Host.stepSeconds(0.3f);
    Assert.True(Mathf.Abs(wheel.angularVelocity - car.body.angularVelocity) > 100, $"{wheel.angularVelocity}");
    Assert.True(Host.release(go));
    Host.stepSeconds(0.2f);
    Assert.InRange(wheel.angularVelocity - car.body.angularVelocity, -1, 1);
  }

  // The left button tilts the car back (counter-clockwise), the right one forward.
  [Fact]
  public void holdingATiltButtonRotatesTheCar() {
    var (_, car, _) = play();
    float turned(float from) => (car.body.rotation - from + 540) % 360 - 180;
    var angle = car.body.rotation;
    Assert.True(Host.press(active("leftButton")));
    Host.stepSeconds(0.2f);
    Assert.InRange(turned(angle), 10, 90);
    Assert.True(Host.press(active("rightButton")));
    Host.stepSeconds(0.4f);
    angle = car.body.rotation;
    Host.stepSeconds(0.1f);
    Assert.InRange(turned(angle), -90, -5);
  }
}
