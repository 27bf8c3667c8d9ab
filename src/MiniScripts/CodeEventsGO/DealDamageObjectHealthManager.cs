/*
 * Subtracts damageToDeal from the received object's ObjectHealthManager through AddHealth; objects
 * without that component are ignored.
 */
using Assets.MiniScripts.Util;
using Assets.modules.code_events.Events;
using UnityEngine;

namespace Assets.MiniScripts.CodeEventsGO {
	class DealDamageObjectHealthManager : CodeEventGameObject {
		[SerializeField] int damageToDeal;

		ObjectHealthManager ohm;

		public override void onEvent(GameObject go) {
			ohm = go.GetComponent<ObjectHealthManager>();
			if (ohm) ohm.AddHealth(-damageToDeal);
		}
	}
}
