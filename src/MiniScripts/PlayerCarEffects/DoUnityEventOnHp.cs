/*
 * Invokes the UnityEvent on every hp report equal to onHp, including repeated reports of the same
 * value.
 */
using Code.Cars.events;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.MiniScripts.PlayerCarEffects {
	class DoUnityEventOnHp : CarEventOnHpChange {
		[SerializeField] int onHp;
		[SerializeField] UnityEvent evt;

		public override void onHpChanged(uint newHp) {
			if (onHp == newHp) evt?.Invoke();
		}
	}
}
