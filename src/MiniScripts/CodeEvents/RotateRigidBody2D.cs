/*
 * On each event, applies torque to the assigned body with the chosen force mode: a random value
 * between from and to when randomRotation is on, otherwise the fixed rotation.
 */
using Assets.modules.code_events.Events;
using UnityEngine;

namespace Assets.MiniScripts.CodeEvents {
	[AddComponentMenu("")]
	class RotateRigidBody2D : CodeEvent {
		[SerializeField] Rigidbody2D body;
		[SerializeField] bool randomRotation;
		[SerializeField, AdvancedInspector.Inspect(nameof(RandomRotation))] float from;
		[SerializeField, AdvancedInspector.Inspect(nameof(RandomRotation))] float to;
		[SerializeField, AdvancedInspector.Inspect(nameof(NotRandomRotation))] float rotation;
		[SerializeField] ForceMode2D mode;

		public override void onEvent() {
			body.AddTorque(randomRotation ? Random.Range(from, to) : rotation, mode);
		}

		/// <summary>
		/// Inspector predicates that hide whichever fields the current mode does not use.
		/// </summary>
		bool RandomRotation() => randomRotation;
		bool NotRandomRotation() => !randomRotation;
	}
}
