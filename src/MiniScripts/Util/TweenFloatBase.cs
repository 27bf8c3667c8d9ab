using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using AdvancedInspector;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using Coroutine = UnityEngine.Coroutine;

namespace Assets.MiniScripts.Util {
	/**
	 * Tweens float.
	 * Is generic so it could be done by UI float and not UI float.
	 * `T` doesnt really do nothing, but is needed for `GetComponent`.
	 * 
	 ***/
	abstract class TweenFloatBase<T> : MonoBehaviour {
		[SerializeField] float value;
		[SerializeField] bool randomTween;
		[SerializeField, Inspect("RandomTween")] float from;
		[SerializeField, Inspect("RandomTween")] float to;

		protected T component;

		protected float originalValue;
		Coroutine coroutine;

		/**
		 * Sets the value of the origin component and returns the previous value.
		 ***/
		public abstract float SetValue(float value = default);

		/**
		 * Sets the original value and returns it.
		 ***/
		public abstract float SetOriginalValue();

		// Tweens the value.
		public void StartTween(float seconds) {
			getComponent();
			originalValue = SetOriginalValue();

			// if coroutine is set stop it.
			if (coroutine != null) StopCoroutine(coroutine);

			coroutine = StartCoroutine(ValueTween(
				seconds,                    // in seconds
				SetValue() // tweened value
			));
		}

		// Same as StartTween() but fades back to the original value.
		public void StartReverseColorTween(float seconds) {
			getComponent();
			// if coroutine is set stop it.
			if (coroutine != null) StopCoroutine(coroutine);

			coroutine = StartCoroutine(ValueTween(
				seconds,                    // in seconds
				SetValue(), // tweened value
				true                        // reverse
			));
		}

		public void StartRandomColorTween() {
			StartTween(UnityEngine.Random.Range(from, to));
		}

		public void StartRandomReverseColorTween() {
			StartReverseColorTween(UnityEngine.Random.Range(from, to));
		}

		/**
		 * Does the tween over time.
		 ***/
		private IEnumerator ValueTween(float seconds, float value, bool reverse = false) {
			// I didnt feel like making a custom coroutine interval struct so I did this
			foreach (Percentage i in new CoroutineInterval(
				seconds.seconds(),
				TimeScale.Normal
			)) {
				SetValue(reverse ?
					Mathf.Lerp(value, this.value, 1 - i.value) :
					Mathf.Lerp(this.value, value, 1 - i.value)
				);
				yield return null;
			}

			SetValue(reverse ? originalValue : this.value);
			yield break;
		}

		public void getComponent() {
			if (component == null) {
				component = gameObject.GetComponent<T>();
			}
		}

		// INSPECTOR FUNCTIONS
		bool RandomTween() => randomTween;

		// INSPECTOR FUNCTIONS
	}
}
