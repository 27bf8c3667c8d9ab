/*
 * Holds an integer ID with a list of CodeEvents and has no behaviour of its own.
 */
using Assets.modules.code_events.Events;
using JetBrains.Annotations;
using AdvancedInspector;
using UnityEngine;

namespace Assets.MiniScripts.Util
{
    class ReferenceEvent : MonoBehaviour {
        [SerializeField] public int ID;
        [SerializeField, NotNull, CreateDerived]
        public CodeEvent[] codeEvent = CodeEvent.empty;
    }
}
