/*
 * Moves the configured object to the world position of the given transform and leaves its rotation
 * unchanged.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.Util {
	class ChangePosition: MonoBehaviour {
		[SerializeField, UsedImplicitly]
		Transform objectToMove;

		public void MoveToPosition(Transform transform) {
			objectToMove.position = transform.position;
		}
	}
}
