/*
 * Inspector wiring for a car's seeking projectile: shooting sound, shot position, particle prefab
 * and projectile prefab, all marked required.
 */
using Assets.Code.Transformers;
using Assets.modules.module_sounds;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.Cars.Projectiles {
  public class CarSeekingProjectileBinding : MonoBehaviour {
    [NotNull] public SoundInfoOption shootingSound;
    [NotNull] public Transform shotPosition;
    /// <summary>
    /// Keeps values saved under the old particles field name.
    /// </summary>
    [NotNull, FormerlySerializedAs("particles")]public ParticleSystem particlesPrefab;
    [NotNull] public SeekingProjectileMovement projectilePrefab;
  }
}
