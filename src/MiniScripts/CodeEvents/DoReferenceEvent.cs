using Assets.modules.code_events.Events;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.MiniScripts.CodeEvents {
	/*
	 * Invokes every `CodeEvent` on all `ReferenceEvent` components with specified ID.
	 * Cannot be more than one component. Use unique for each.
	 ***/
	[AddComponentMenu("")]
	class DoReferenceEvent : CodeEvent {
		[SerializeField] int ID;
		
		public override void onEvent() {
			var refEvents = Object.FindObjectsOfType<Util.ReferenceEvent>();

			foreach (var refEvent in refEvents) if (refEvent.ID == ID) refEvent.codeEvent.invoke();
		}
	}
}
