/*
 * Controls Unity's global fog settings. Entering a 2D trigger or calling SetFogColor sets the
 * configured colour at once, and SetGlobalFog applies mode, density and distances at once. The
 * tween methods start coroutines that blend from the values current at their start to the
 * configured ones over the given seconds.
 */
using System.Collections;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Textures.Props.Prehistoric.miniScripts {
	public class EditFogColor: MonoBehaviour, IMB_OnTriggerEnter2D {
		[SerializeField, UsedImplicitly]
		private Color color;
		[SerializeField, UsedImplicitly]
		private FogMode fogMode;
		[SerializeField, UsedImplicitly]
		private float fogDensity;
		[SerializeField, UsedImplicitly]
		private float startFog;
		[SerializeField, UsedImplicitly]
		private float endFog;


		[UsedImplicitly]
		public void OnTriggerEnter2D(Collider2D other) {
			RenderSettings.fogColor = color;
		}

		public void SetGlobalFog() {
			// fogMode is only applied here; the distance tween blends density and distances but
			// leaves the mode as it is.
			RenderSettings.fogMode = fogMode;
			RenderSettings.fogDensity = fogDensity;
			RenderSettings.fogStartDistance = startFog;
			RenderSettings.fogEndDistance = endFog;
		}

		public void SetFogColor() {
			RenderSettings.fogColor = color;
		}

		public void ColorTween(float seconds) {
			StartCoroutine(TweenColor(seconds));
		}

		public void FogModeTween(float seconds) {
			StartCoroutine(TweenFogMode(seconds));
		}

		IEnumerator TweenColor(float seconds) {
			// The start colour is read once, so the blend begins from whatever colour was active
			// when the tween started.
			var initialFogColor = RenderSettings.fogColor;
			foreach (Percentage p in new CoroutineInterval(
				seconds.seconds(), TimeScale.Time
			)) {
				// Lerp(color, initial, 1 - p) equals Lerp(initial, color, p), so at p = 0.25 the
				// fog is 75% the starting colour and 25% the target.
				RenderSettings.fogColor = Color.Lerp(color, initialFogColor, 1f - p.value); // Inverse math to get fog right
				yield return null;
			}
		}

		IEnumerator TweenFogMode(float seconds) {
			var initialFogStart = RenderSettings.fogStartDistance;
			var initialFogEnd = RenderSettings.fogEndDistance;
			var initialFogDensity = RenderSettings.fogDensity;

			foreach (Percentage p in new CoroutineInterval(
				seconds.seconds(), TimeScale.Time
			)) {
				RenderSettings.fogStartDistance = Mathf.Lerp(startFog, initialFogStart, 1f - p.value);
				RenderSettings.fogEndDistance = Mathf.Lerp(endFog, initialFogEnd, 1f - p.value);
				RenderSettings.fogDensity = Mathf.Lerp(fogDensity, initialFogDensity, 1f - p.value);
				
				yield return null;
			}
			// The targets are written again after the loop, so the final values match the
			// configured ones whatever percentage the interval last produced.
			RenderSettings.fogStartDistance = startFog;
			RenderSettings.fogEndDistance = endFog;
			RenderSettings.fogDensity = fogDensity;
		}
	}
}
