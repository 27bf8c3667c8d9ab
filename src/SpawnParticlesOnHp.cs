/*
 * Plays the particle system while the car's reported health is below EnabledBelowHP, and stops it
 * otherwise.
 */
using Code.Cars.events;
using UnityEngine;

public class SpawnParticlesOnHp : CarEventOnHpChange {
  public ParticleSystem ParticleSystem = null;
  public int EnabledBelowHP = 0;
  
  public override void onHpChanged(uint newHp) {
    // With the default threshold of 0 this never holds, because the health value is unsigned.
    if (newHp < EnabledBelowHP) {
      ParticleSystem.Play();
    }
    else {
      ParticleSystem.Stop();
    }
  }
}
