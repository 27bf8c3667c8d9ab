/*
 * Each time it is enabled, it plays its particle effect and hides its renderer a tenth of a second
 * later; either step is skipped when unassigned.
 */
using com.beltelor.LORVARELLib.Concurrent;
using UnityEngine;

namespace Assets.Code.Utils {
  public class ExplosiveBarrel : MonoBehaviour {
    public Renderer renderer;
    public ParticleSystem particles;

    public void OnEnable() {
      if (particles != null) particles.Play();
      ASync.WithDelay(0.1f, () => { if (renderer != null) renderer.enabled = false; });
    }
  }
}
