using System.Collections;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.MiniScripts.MagicForfest {
	/// <summary>
	///     Game object will move to path points.
	///     To add more points, please click on "Size" and add more.
	/// </summary>
	public class MovePathAnimation : MonoBehaviour, IMB_OnEnable {
		/// <summary>
		///     Array of points the object will move to.
		/// </summary>
		[SerializeField] Transform[] Path;

		[SerializeField] bool accelerate;
		[SerializeField] float speed = 2.5f;
		[SerializeField] bool loop = true;
		[SerializeField, AdvancedInspector.Inspect(nameof(useAcceleration))]
		float acceleration = 1;
		[NotNull, SerializeField, AdvancedInspector.CreateDerived]
		CodeEvent[] onCompleteCodeEvents = CodeEvent.empty;
		/// <summary>
		///     Function that triggers when move actually ends in all cases.
		/// </summary>
		[SerializeField] UnityEvent onComplete;
		private bool completed;

		bool useAcceleration => accelerate;

		private int i;

		/// <summary>
		///     Starts moving when object is enabled.
		/// </summary>
		public void OnEnable() {
			StartCoroutine(Move());
		}

		/// <summary>
		///     Coroutine when game object will move to path.
		/// </summary>
		private IEnumerator Move() {
			while (this.enabled && !completed) {
				if (accelerate) acceleration += acceleration / 100;
				var delta = accelerate ? speed * acceleration * Time.deltaTime : speed * Time.deltaTime;
				transform.position = Vector3.MoveTowards(transform.position, Path[i].position, delta);

				if (transform.position == Path[i].position) {
					i += 1;
					if (loop) {
						if (i >= Path.Length)
							i = 0;
					}
				}

				if (i >= Path.Length) {
					if (!completed) {
						completed = true;
						onComplete?.Invoke();
						onCompleteCodeEvents?.invoke();
					}
				}

				yield return null;
			}
		}
	}
}
