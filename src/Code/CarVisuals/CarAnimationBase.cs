/*
 * Base for car animation drivers: inMenuUpdate serves menus, and update gets the car, its audio
 * player, the drive mode and a count that subclasses compare against an air-time frame threshold.
 */
using JetBrains.Annotations;
using UnityEngine;
using Assets.Code.Cars.assets;

namespace Assets.Code.CarVisuals {
  public abstract class CarAnimationBase : MonoBehaviour {
    public abstract void inMenuUpdate();

    public abstract void update(BaseCar car, CarAudioPlayer carAudio, BaseCar.DriveMode driveMode, int lastWheelCollision);
  }
}
