// The game's computer driver: drives its car forward once told to go, until the car reaches the finish.
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code {
  public class CarAutoPlay : MonoBehaviour {
    public BaseCar car;
    public bool go;
    readonly IRxRef<bool> _finished = RxRef.a(false);
    // Turns true when the car reaches the finish.
    public IRxVal<bool> finished => _finished;

    void Start() {
      if (!car) car = GetComponent<BaseCar>();
      if (!car.initialized)
        car.init(false, Option<WorldBinding.PlayerHp>.None, Option<BaseCar.CarInitData>.None, new Models.LevelNumber(0));
      car.finishTrigger.subscribe(gameObject, _ => _finished.value = true);
    }

    void FixedUpdate() {
      if (!car) return;
      var drive = go && !_finished.value && !car.lost;
      car.updatePhysics(drive ? BaseCar.DriveMode.AccelerateForward : BaseCar.DriveMode.Nothing, 0);
    }
  }
}
