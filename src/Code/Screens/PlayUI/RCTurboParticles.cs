/*
 * Plays a set of particle systems and switches their emission on or off together. Emission starts
 * disabled in Awake, so calling play shows nothing until setEmission(true).
 */
using Assets.Code.Cars;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using DG.Tweening;
using UnityEngine;

namespace Assets.Code.Screens.PlayUI {
  public class RCTurboParticles : MonoBehaviour, IMB_Awake {
    [SerializeField] ParticleSystem[] particles;
    
    /// <summary>
    /// Filled once in Awake, one entry per particle system in the same order; setEmission needs
    /// Awake to have run first.
    /// </summary>
    ParticleSystem.EmissionModule[] emissions;

    public void Awake() {
      emissions = particles.map(p => p.emission);
      setEmission(false);
    }

    public void play() {
      foreach (var p in particles) p.Play();
    }

    public void setEmission(bool enabled) {
      for (int i = 0; i < emissions.Length; i++) {
        // Setting enabled through the stored module changes the particle system itself, because
        // Unity's module structs forward to the native system.
        emissions[i].enabled = enabled;
      }
    }
  }
}
