/*
 * Pushes whatever enters this trigger with an impulse force and an optional torque impulse, at
 * most once per cooldown seconds, and by default only for car bodies. forceDirection keeps force
 * in world space or rotates it into this trigger's or the entering object's local frame. Body or
 * Wheel entries call gotForce on every PlayScreen and warn when none exists.
 */
using Assets.Code.Screens;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Logger;
using unity_setting_handles;
using UnityEngine;

namespace Assets.modules.code_events_fkr.Triggers {
    class ForceOnTrigger : MonoBehaviour {
        public bool onlyCarBody = true;

        public Vector2 force = new Vector2(0, 10);
        public ForceMode forceDirection = ForceMode.WORLD;
        public float torque = 0;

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
                        Log.d.warn($"{nameof(ForceOnTrigger)}#{nameof(OnTriggerEnter2D)}({collision}): play screen is empty!");
                }

                // The cooldown starts before the rigidbody check, so a collider without an
                // attached rigidbody still blocks pushes for cooldown seconds.
                lastTrigger = Time.time;

                if (!collision.attachedRigidbody)
                    return;

                Vector2 f = force;
                // TransformDirection rotates without scaling: force (0,10) under a trigger rotated
                // 90 degrees about z becomes (-10,0).
                if (forceDirection == ForceMode.TRIGGER) {
                    f = transform.TransformDirection(f);
                }
                else if (forceDirection == ForceMode.OBJECT) {
                    f = collision.gameObject.transform.TransformDirection(f);
                }

                collision.attachedRigidbody.AddForce(f, ForceMode2D.Impulse);
                if (torque != 0)
                    collision.attachedRigidbody.AddTorque(torque, ForceMode2D.Impulse);
            }
        }

        public enum ForceMode {
            WORLD,
            TRIGGER,
            OBJECT
        }
    }
}
