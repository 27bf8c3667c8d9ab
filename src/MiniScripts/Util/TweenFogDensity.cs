/*
 * Tweens the scene-wide RenderSettings.fogDensity between a captured starting value and density
 * over the given seconds, one step per frame. StartTween recaptures the current fog first but
 * StartReverseTween does not, so a reverse returns to the value captured by the last Start or
 * StartTween.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using com.beltelor.LORVARELLib.Components.Interfaces;
using AdvancedInspector;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;

namespace Assets.MiniScripts.Util {
	class TweenFogDensity : MonoBehaviour, IMB_Start {
		[SerializeField] float density;
		float startingValue;

		public void Start() {
			UpdateStartingValue();
		}

		public void StartTween(float seconds) {
			UpdateStartingValue();

			StartCoroutine(Tween(seconds, false));
		}

		public void StartReverseTween(float seconds) {
			StartCoroutine(Tween(seconds, true));
		}

		IEnumerator Tween(float seconds, bool reverse = false) {
			// I didnt feel like making a custom coroutine interval struct so I did this
			foreach (Percentage i in new CoroutineInterval(
				seconds.seconds(),
				TimeScale.Normal
			)) {
				RenderSettings.fogDensity = reverse ?
					Mathf.Lerp(startingValue, density, 1 - i.value) :
					Mathf.Lerp(density, startingValue, 1 - i.value);
				yield return null;
			}

			// Setting the end value after the loop makes the tween finish exactly on target,
			// whatever the last interval step was.
			RenderSettings.fogDensity = reverse ? startingValue : density;

			yield break;
		}

		void UpdateStartingValue() => startingValue = RenderSettings.fogDensity;
	}
}
