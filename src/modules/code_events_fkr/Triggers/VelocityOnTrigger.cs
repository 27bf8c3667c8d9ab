/*
 * Sets the entering rigidbody's velocity straight to the velocity vector, replacing its current
 * motion, at most once per cooldown seconds and by default only for car bodies; Body or Wheel
 * entries call gotForce on every PlayScreen and warn when none exists.
 */
using Assets.Code.Screens;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Logger;
using unity_setting_handles;
using UnityEngine;

namespace Assets.modules.code_events_fkr.Triggers {
    class VelocityOnTrigger : MonoBehaviour {
        public bool onlyCarBody = true;

        public Vector2 velocity = new Vector2(0, 10);

        public float cooldown = 1f;

        private float lastTrigger = float.MinValue;

        internal void OnTriggerEnter2D(Collider2D collision) {
            if (!enabled)
                return;

            if (Time.time - lastTrigger < cooldown)
                return;

            var isCarBody = collision.gameObject.layer == (int) Layers.Body;
            
            if (!onlyCarBody || isCarBody) {
                // A Wheel reaches this point only when onlyCarBody is off.
                if (isCarBody || collision.gameObject.layer == (int) Layers.Wheel) {
                    foreach (var playScreen in PlayScreen.instance) {
                        playScreen.gotForce();
                    }

                    if (PlayScreen.instance.isNone && Log.d.isWarn())
                        Log.d.warn($"{nameof(VelocityOnTrigger)}#{nameof(OnTriggerEnter2D)}({collision}): play screen is empty!");
                }

                lastTrigger = Time.time;
                collision.attachedRigidbody.velocity = velocity;
            }
        }
    }
}
