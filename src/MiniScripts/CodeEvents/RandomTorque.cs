/*
 * On each event, applies to the assigned body a torque drawn from Random.Range(from, to), using
 * the chosen force mode.
 */
using Assets.modules.code_events.Events;
using UnityEngine;

namespace Assets.MiniScripts.CodeEvents {
	[AddComponentMenu("")]
	class RandomTorque : CodeEvent {
		[SerializeField] Rigidbody2D body;
		[SerializeField] float from, to;
		[SerializeField] ForceMode2D mode;

		public override void onEvent() {
			body.AddTorque(Random.Range(from, to), mode);
		}
	}
}
