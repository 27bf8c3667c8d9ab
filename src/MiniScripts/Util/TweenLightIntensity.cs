/*
 * Tweens the required Light's intensity between its Awake value and the configured intensity over
 * the given seconds, one step per frame. startingIntensity is captured only once, so every reverse
 * tween returns to the Awake value.
 */
using System.Collections;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;

namespace Assets.MiniScripts.Util {
	[RequireComponent(typeof(Light))]
	class TweenLightIntensity : MonoBehaviour, IMB_Awake {
		[SerializeField] float intensity;
		Light light;
		float startingIntensity;

		public void Awake() {
			light = gameObject.GetComponent<Light>();
			startingIntensity = light.intensity;
		}

		public void StartTween(float seconds) {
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
				light.intensity = reverse ?
					Mathf.Lerp(startingIntensity, intensity, 1 - i.value) :
					Mathf.Lerp(intensity, startingIntensity, 1 - i.value);
				yield return null;
			}

			// Writes the exact end value after the loop: intensity going forward, the Awake value
			// in reverse.
			light.intensity = reverse ? startingIntensity : intensity;

			yield break;
		}
	}
}
