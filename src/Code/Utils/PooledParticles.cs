/*
 * Plays a pooled copy of this particle prefab: emit borrows an instance from ParticlePool, places
 * it, plays or bursts its particle system, and returns it to the pool after duration seconds.
 */
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Concurrent;
using UnityEngine;

namespace Assets.Code.Utils {
  public class PooledParticles : MonoBehaviour {
    [SerializeField]
    private float duration = 1f;

    [SerializeField]
    private int particlesToEmit;

    [SerializeField]
    private bool rotateWithObject;

    public void emit(Vector3 position, Quaternion rotation) {
      var disposable = ParticlePool.borrow(this);

      disposable.value.transform.position = position;

      if (rotateWithObject) {
        disposable.value.transform.rotation = rotation;
      }

      var particles = disposable.value.GetComponentInChildren<ParticleSystem>();
      // A particlesToEmit of 0 plays the system as configured; any other count emits that many
      // particles at once.
      if (particlesToEmit == 0) {
        particles.Play();
      }
      else {
        particles.Emit(particlesToEmit);
      }

      ASync.WithDelay(duration, () => disposable.Dispose(), disposable.value);
    }
  }
}
