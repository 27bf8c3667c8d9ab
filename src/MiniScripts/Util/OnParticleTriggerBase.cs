/*
 * Base for particle effects that rewrite each particle matching one trigger event type.
 * OnParticleTrigger collects those particles, passes each through doEvent, and writes the results
 * back to the system.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

namespace Assets.MiniScripts.Util
{
    [RequireComponent(typeof(ParticleSystem))]
    abstract class OnParticleTriggerBase : MonoBehaviour, IMB_OnParticleTrigger
    {
        [SerializeField] private ParticleSystemTriggerEventType eventType;


        /// <summary>
        /// Reused on every trigger call so that the particle buffer is not reallocated.
        /// </summary>
        readonly List<ParticleSystem.Particle> particles = new List<ParticleSystem.Particle>();

        ParticleSystem ps;


        protected abstract ParticleSystem.Particle doEvent(ParticleSystem.Particle particle);

        public void OnParticleTrigger() {
            if (ps == null)
                ps = GetComponent<ParticleSystem>();

            // Fills the list with the particles that meet eventType and returns how many there
            // are; only that many entries are rewritten.
            int numberOfParticles = ps.GetTriggerParticles(eventType, particles);
            for (int i = 0; i < numberOfParticles; i++) {
                particles[i] = doEvent(particles[i]);
            }
            // Particle is a struct, so changes reach the system only when the edited copies are
            // written back here.
            ps.SetTriggerParticles(eventType, particles);
        }
    }
}
