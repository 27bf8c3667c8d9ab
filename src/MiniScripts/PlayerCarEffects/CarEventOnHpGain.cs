/*
 * Fires the code events when a reported hp is higher than the previous one and is not listed in
 * notOnHp. The first report only sets the baseline, so it never fires.
 */
using Assets.modules.code_events.Events;
using Code.Cars.events;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.PlayerCarEffects {
	class CarEventOnHpGain : CarEventOnHpChange {
		[NotNull, SerializeField, AdvancedInspector.CreateDerived]
		CodeEvent[] events = CodeEvent.empty;
		[SerializeField] int[] notOnHp;

		uint lastHp;
		bool firstSet = true;
		public override void onHpChanged(uint newHp) {
			if (firstSet) {
				lastHp = newHp;
				firstSet = false;
				return;
			}
			if (newHp > lastHp && System.Array.IndexOf(notOnHp, (int) newHp) < 0) events.invoke();
			lastHp = newHp;
		}
	}
}
