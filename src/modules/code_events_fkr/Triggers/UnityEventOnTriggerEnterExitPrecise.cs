/*
 * Fires onEnterCodeEvent when a Body-layer collider starts staying in this trigger and
 * onExitCodeEvent when none stays any more, by comparing each physics step with the previous one.
 * OnTriggerStay2D only raises triggeredStay, and FixedUpdate reads and clears it, so the state
 * follows the stay reports between successive FixedUpdate calls.
 */
using AdvancedInspector;
using Assets.modules.code_events.Events;
using JetBrains.Annotations;
using com.beltelor.LORVARELLib.Components.Interfaces;
using unity_setting_handles;
using UnityEngine;

namespace Assets.modules.code_events_fkr.Triggers {
    public class UnityEventOnTriggerEnterExitPrecise : MonoBehaviour, IMB_OnTriggerStay2D, IMB_FixedUpdate {
        /// <summary>
        /// One stay report from any Body collider is enough to count as inside.
        /// </summary>
        private bool triggeredStay = false;
        private bool isInside = false;

        public void OnTriggerStay2D(Collider2D collision) {
            if (collision.gameObject.layer == (int) Layers.Body) {
                triggeredStay = true;
            }
        }

        [SerializeField, NotNull, CreateDerived]
        CodeEvent[] onEnterCodeEvent = CodeEvent.empty;

        [SerializeField, NotNull, CreateDerived]
        CodeEvent[] onExitCodeEvent = CodeEvent.empty;

        public void FixedUpdate() {
            if (triggeredStay != isInside) {
                isInside = triggeredStay;
                if (isInside) {
                    onEnterCodeEvent.invoke();
                }
                else {
                    onExitCodeEvent.invoke();
                }
            }

            triggeredStay = false;
        }
    }
}
