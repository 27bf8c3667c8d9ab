/*
 * Marks the transform DragonCar uses as its projectile spawn point.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars {
  class DragonShootPositionBinding : MonoBehaviour {
    [NotNull] public Transform shootPosition;
  }
}
