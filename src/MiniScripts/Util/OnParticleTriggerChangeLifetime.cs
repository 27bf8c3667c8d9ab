/*
 * On trigger, sets each matching particle's remaining lifetime to one fixed value, so all of them
 * then end together.
 */
using UnityEngine;

namespace Assets.MiniScripts.Util
{
    class OnParticleTriggerChangeLifetime : OnParticleTriggerBase
    {
        [SerializeField] private float remainingLifetime;

        protected override ParticleSystem.Particle doEvent(ParticleSystem.Particle particle)
        {
            particle.remainingLifetime = remainingLifetime;
            return particle;
        }
    }
}
