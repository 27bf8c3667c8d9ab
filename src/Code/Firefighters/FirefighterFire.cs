/*
 * Models a fire that weakens as damage is applied. Awake caches each child particle system's
 * emission module and its starting maximum rate, tags the object, and sets hp to lifeTime. Each
 * takeDamage call lowers hp and scales emission between 10% and 100% of the starting rate. When hp
 * reaches zero, the call invokes fireExtinguished, disables trigger colliders, stops the looping
 * sound and plays the extinguished sound; the finished flag stops any later call from repeating
 * this.
 */
using System.Linq;
using Assets.modules.module_sounds;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Code.Firefighters {
  class FirefighterFire : MonoBehaviour {
    public UnityEvent fireExtinguished;
    public SoundInfo extinguishedSound;
    public float lifeTime = 2f;
    private float hp;
    private bool finished;
    private ParticleData[] particles;

    private ContinuousSoundPlayer sound;

    sealed class ParticleData {
      public ParticleSystem.EmissionModule em;
      public ParticleSystem.MinMaxCurve rate;
      public readonly float startRate;

      public ParticleData(ParticleSystem.EmissionModule em, ParticleSystem.MinMaxCurve rate, float startRate) {
        this.em = em;
        this.rate = rate;
        this.startRate = startRate;
      }
    }

    void Awake() {
      particles = GetComponentsInChildren<ParticleSystem>().Select(ps => {
        var em = ps.emission;
        var rate = em.rateOverTime;
        var startRate = rate.constantMax;
        return new ParticleData(em, rate, startRate);
      }).ToArray();

      gameObject.tag = unity_setting_handles.Tags.fire;
      hp = lifeTime;
    }

    void Start() {
      sound = GetComponent<ContinuousSoundPlayer>();
      if (sound) sound.play();
    }

    public void takeDamage(float ammount) {
      // if the fire was put, just return and do nothing else
      if (finished) return;

      // lower the fire strenght
      hp -= ammount;

      if (hp <= 0) {
        finished = true;
        if (fireExtinguished != null) {
          fireExtinguished.Invoke();
        }
        
        // Disable all the trigger colliders
        foreach (var collider2D in GetComponents<Collider2D>()) {
          if (collider2D.isTrigger) collider2D.enabled = false;
        }

        if (sound) sound.stop();
        if (extinguishedSound) extinguishedSound.play();
      }
      
      // change the particle emission rates
      for (var i = 0; i < particles.Length; i++) {
        var data = particles[i];
        // Example: startRate 50, lifeTime 2 and hp 1 give Lerp(5, 50, 0.5) = 27.5. Mathf.Lerp
        // clamps t, so hp above lifeTime still yields 50.
        var value = Mathf.Lerp(data.startRate * 0.1f, data.startRate, hp/lifeTime);
        if (hp <= 0) {
          value = 0f;
        }
        data.rate.constantMax = value;
        // MinMaxCurve and EmissionModule are structs, so the edited curve must be assigned back to
        // rateOverTime to take effect.
        data.em.rateOverTime = data.rate;
      }
    }
  }
}
