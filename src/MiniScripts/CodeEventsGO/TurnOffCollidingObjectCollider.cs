/*
 * Disables the first Collider2D found on the received game object; objects without one are left
 * unchanged.
 */
using Assets.modules.code_events.Events;
using UnityEngine;

namespace Assets.MiniScripts.CodeEventsGO {
	class TurnOffCollidingObjectCollider : CodeEventGameObject {
		public override void onEvent(GameObject go) {
			var collider = go.GetComponent<Collider2D>();
			if(collider != null) collider.enabled = false;
		}
	}
}
