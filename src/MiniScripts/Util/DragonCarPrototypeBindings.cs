/*
 * Marks the child whose position and particle system the car prototype uses for each shot.
 */
using UnityEngine;

namespace Assets.MiniScripts.Util {
	class DragonCarPrototypeBindings: MonoBehaviour {
		public ParticleSystem prefireParticles;
	}
}
