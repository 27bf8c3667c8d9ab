/*
 * Base for car components that react to a tilt value in fixedUpdate.
 */
using UnityEngine;

namespace Assets.Code.Cars.components {
  public abstract class CarComponent : MonoBehaviour {
    public abstract void fixedUpdate(float tilt);
  }
}
