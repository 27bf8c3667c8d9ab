/*
 * Invokes the event once each time the shared health becomes exactly hp.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Textures.Props.Zombie_Race.miniScripts.Health_manager {
	class OnHealthEvent: MonoBehaviour, IMB_FixedUpdate {
		public int hp = 0;
		public UnityEvent evt = null;

		bool triggered;

		public void FixedUpdate() {
			// The flag is rearmed only after health moves to another value, so staying at hp never
			// fires the event again.
			if (HealthManager.cur.health != hp)
				triggered = false;
			else {
				if (triggered) return;
				evt.Invoke();
				triggered = true;
			}
		}

		
	}
}
