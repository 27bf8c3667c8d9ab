/*
 * Unity component for one memory-game card. It exposes its two-state toggle and the transform a
 * car is spawned under. It fires inspector-configured event lists when the card is matched or
 * mismatched with another card.
 */
using AdvancedInspector;
using Assets.modules.code_events.Events;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.MiniGames {
    public sealed class MemoryCard : MonoBehaviour {
        [SerializeField, NotNull] private TwoStateToggleable _toggleable;
        public TwoStateToggleable toggleable => _toggleable;

        [SerializeField, NotNull, FormerlySerializedAs("_carTransform")] private Transform _spawnCarInto;
        public Transform spawnCarInto => _spawnCarInto;

        [SerializeField, NotNull, CreateDerived, AdvancedInspector.Help(AdvancedInspector.HelpType.Info, "Emitted when this card is matched with other card of same type.")]
        private Assets.modules.code_events.Events.CodeEvent[] _onMatch = Assets.modules.code_events.Events.CodeEvent.empty;
        [SerializeField, NotNull, CreateDerived, AdvancedInspector.Help(AdvancedInspector.HelpType.Info, "Emitted when this card is mismatched with a card of other type.")]
        private Assets.modules.code_events.Events.CodeEvent[] _onMismatch = Assets.modules.code_events.Events.CodeEvent.empty;

        /// <summary>
        /// Both methods only invoke their configured events, and the caller decides whether a pair
        /// matches. The lists default to empty arrays, so an unconfigured card does nothing here.
        /// </summary>
        public void onMatch() => _onMatch.invoke();
        public void onMismatch() => _onMismatch.invoke();
    }
}
