/*
 * Applies an impulse force, plus an optional torque impulse, to a rigidbody that collides with
 * this object, at most once per cooldown seconds. A Wheel-layer hit is redirected by findCarBody
 * to the nearest Body-layer object up the hierarchy, and the impulse goes to that object's
 * Rigidbody2D. Car hits call gotForce on every PlayScreen and warn when none exists; with onlyCar
 * set, non-car rigidbodies are left alone.
 */
using Assets.Code.Screens;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Logger;
using unity_setting_handles;
using UnityEngine;

namespace Assets.modules.code_events_fkr.Triggers {
    class ForceOnCollision : MonoBehaviour {
        public bool onlyCar = true;

        public Vector2 force = new Vector2(0, 10);
        public float torque = 0;

        public float cooldown = 1f;

        private float lastTrigger = float.MinValue;
        
        internal void OnCollisionEnter2D(Collision2D collision) {
            if (!enabled)
                return;

            if (Time.time - lastTrigger < cooldown)
                return;

            // Objects without a rigidbody return here before any cooldown is spent.
            if (!collision.rigidbody)
                return;

            var rb = collision.rigidbody;
            var go = collision.gameObject;
            var isCarBody = go.layer == (int) Layers.Body;
            
            // It's a wheel, we need to find the body (figure out recursively)
            if (go.layer == (int) Layers.Wheel) {
                if (!findCarBody(ref go))
                    return;

                rb = go.GetComponent<Rigidbody2D>();
                isCarBody = true;
            }

            // The found body object may lack its own Rigidbody2D, in which case nothing is pushed.
            if (!rb)
                return;
            
            if (!onlyCar || isCarBody) {
                if (isCarBody) {
                    foreach (var playScreen in PlayScreen.instance) {
                        playScreen.gotForce();
                    }

                    if (PlayScreen.instance.isNone && Log.d.isWarn())
                        Log.d.warn($"{nameof(ForceOnCollision)}#{nameof(OnCollisionEnter2D)}({collision}): play screen is empty!");
                }

                // The cooldown starts only when a force is actually applied.
                lastTrigger = Time.time;

                rb.AddForce(force, ForceMode2D.Impulse);
                if (torque != 0)
                    rb.AddTorque(torque, ForceMode2D.Impulse);
            }
        }

        /// <summary>
        /// Walks from go up through its parents, replacing go with the first object on the Body
        /// layer, which may be go itself, and returning true; returns false with go unchanged when
        /// no ancestor matches.
        /// </summary>
        private static bool findCarBody(ref GameObject go) {
            for (var o = go; o != null; o = o.transform.parent != null ? o.transform.parent.gameObject : null) {
                if (o.layer == (int) Layers.Body) {
                    go = o;
                    return true;
                }
            }

            return false;
        }
    }
}
