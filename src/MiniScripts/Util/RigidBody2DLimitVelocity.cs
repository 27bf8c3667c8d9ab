/*
 * Each physics step, caps a Rigidbody2D's velocity from above, one axis at a time. The body is
 * found in Start.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

namespace Assets.MiniScripts.Util
{
    class RigidBody2DLimitVelocity : MonoBehaviour, IMB_Start, IMB_FixedUpdate
    {
        Rigidbody2D body;
        [SerializeField] Vector2 velocityLimit;

        public void Start() {
            body = GetComponent<Rigidbody2D>();
        }

        public void FixedUpdate() {
            body.velocity = new Vector2(LimitVelocity(body.velocity.x, velocityLimit.x),
                LimitVelocity(body.velocity.y, velocityLimit.y));
        }

        /// <summary>
        /// Only values above the limit change: with a limit of (5, 3), a velocity of (7, -10)
        /// becomes (5, -10).
        /// </summary>
        float LimitVelocity(float velocity, float range) {
            return velocity > range ? range : velocity;
        }
    }
}
