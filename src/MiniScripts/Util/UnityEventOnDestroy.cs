/*
 * When this component is destroyed, invokes its code events first and then the UnityEvent, so
 * UnityEvent listeners run after the code events.
 */
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.MiniScripts.Util {
	class UnityEventOnDestroy : MonoBehaviour, IMB_OnDestroy {
		[SerializeField] UnityEvent unityEvent;
		[NotNull, SerializeField, AdvancedInspector.CreateDerived]
		CodeEvent[] codeEvents = CodeEvent.empty;

		public void OnDestroy() {
			codeEvents.invoke();
			unityEvent?.Invoke();
		}
	}
}
