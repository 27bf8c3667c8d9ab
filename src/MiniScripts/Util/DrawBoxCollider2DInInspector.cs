/*
 * Holds a serialized colour and implements the editor gizmo-drawing callback with an empty body.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

namespace Assets.MiniScripts.Util {
	class DrawBoxCollider2DInInspector: MonoBehaviour, IMB_OnDrawGizmos {
		[SerializeField]
		private Color drawColor;

		public void OnDrawGizmos() {
		}
	}
}
