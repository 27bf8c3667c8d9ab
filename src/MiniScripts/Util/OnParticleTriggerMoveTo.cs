/*
 * On trigger, moves each matching particle toward a target transform.
 */
using UnityEngine;

namespace Assets.MiniScripts.Util
{
    class OnParticleTriggerMoveTo : OnParticleTriggerBase
    {
        [SerializeField] private Transform moveTo;
        [SerializeField] private float speed;

        protected override ParticleSystem.Particle doEvent(ParticleSystem.Particle particle) {
            // The step is capped at speed times deltaTime: at speed 2 and a 0.02 s frame a
            // particle moves at most 0.04 units per call, toward the target's localPosition.
            particle.position = Vector3.MoveTowards(particle.position, moveTo.localPosition, speed * Time.deltaTime);
            return particle;
        }
    }
}
