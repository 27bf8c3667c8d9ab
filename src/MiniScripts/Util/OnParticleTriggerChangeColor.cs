/*
 * On trigger, sets each matching particle's start colour to one fixed colour.
 */
using UnityEngine;

namespace Assets.MiniScripts.Util
{
    class OnParticleTriggerChangeColor : OnParticleTriggerBase
    {
        [SerializeField] private Color color;


        protected override ParticleSystem.Particle doEvent(ParticleSystem.Particle particle)
        {
            particle.startColor = color;
            return particle;
        }
    }
}
