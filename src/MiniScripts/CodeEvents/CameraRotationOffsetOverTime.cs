/*
 * When the event fires, hands the configured rotation, duration and ease to setRotationOffset on
 * each item enumerated from PlayScreen.instance.
 */
using static Assets.Code.Screens.PlayScreen;
using Assets.modules.code_events.Events;
using DG.Tweening;
using UnityEngine;

namespace Assets.MiniScripts.CodeEvents {
	[AddComponentMenu("")]
	class CameraRotationOffsetOverTime : CodeEvent {
		[SerializeField] Vector3 rotation;
		[SerializeField] float duration = 1;
		[SerializeField] Ease easeType = Ease.Linear;

		public override void onEvent() {
			foreach (var levelInit in Code.Screens.PlayScreen.instance) {
				levelInit.setRotationOffset(rotation, duration, easeType);
			}
		}
	}
}
