/*
 * Marks every car in PlayScreen.carInstance as lost when a Body-layer collider enters this trigger
 * while the component is enabled; Wheel and other layers are ignored.
 */
using Assets.Code;
using Assets.Code.Screens;
using com.beltelor.LORVARELLib.Components.Interfaces;
using unity_setting_handles;
using UnityEngine;

namespace Assets.modules.code_events_fkr.Triggers {
    public class DieOnTrigger : MonoBehaviour, IMB_OnTriggerEnter2D {
        public void OnTriggerEnter2D(Collider2D collision) {
            if (!enabled)
                return;

            if (collision.gameObject.layer == (int) Layers.Body) {
                foreach (var car in PlayScreen.carInstance) {
                    car.lost = true;
                }
            }
        }
    }
}
