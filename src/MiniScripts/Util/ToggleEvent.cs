/*
 * Alternates between two CodeEvent lists on each call to DoToggleEvent.
 */
using Assets.modules.code_events.Events;
using JetBrains.Annotations;
using AdvancedInspector;
using UnityEngine;

namespace Assets.MiniScripts.Util
{
    class ToggleEvent : MonoBehaviour {
        bool toggled;

        [SerializeField, NotNull, CreateDerived]
        CodeEvent[] first = CodeEvent.empty;
        [SerializeField, NotNull, CreateDerived]
        CodeEvent[] second = CodeEvent.empty;
        /// <summary>
        /// Toggle flips the flag and returns the new value. Since the flag starts false, the first
        /// call fires the first list, the second call fires the second, and so on.
        /// </summary>
        public void DoToggleEvent() => (Toggle() ? first : second).invoke();

        private bool Toggle() => toggled = !toggled;
    }
}
