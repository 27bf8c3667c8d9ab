/*
 * Pushes a Rigidbody2D with a constant force every physics step using the chosen ForceMode2D. When
 * limitVelocity is set, it then clamps the velocity on each axis.
 */
using AdvancedInspector;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

namespace Assets.MiniScripts.Util
{
    [RequireComponent(typeof(Rigidbody2D))]
    class RigidBody2DMove : MonoBehaviour, IMB_Start, IMB_FixedUpdate
    {
        [SerializeField] ForceMode2D mode;
        [SerializeField] Vector2 move;
        [SerializeField] public bool limitVelocity;
        /// <summary>
        /// Shown in the inspector only while LimitVelocity returns true.
        /// </summary>
        [SerializeField, Inspect("LimitVelocity")] Vector2 velocity;
        Rigidbody2D body;

        public void FixedUpdate()
        {
            body.AddForce(move, mode);
            // The clamp runs after AddForce, so the force of this step is applied and then
            // limited.
            if (limitVelocity)
                body.velocity = velocityLimit();
        }

        public void Start()
        {
            body = GetComponent<Rigidbody2D>();
        }

        /// <summary>
        /// A negative limit acts as a floor and a zero or positive one as a ceiling, per axis. With
        /// a limit of (-3, 4), a velocity of (-5, 6) becomes (-3, 4) and (-1, 2) stays as it is.
        /// </summary>
        Vector2 velocityLimit()
        {
            return new Vector2(
                velocity.x < 0 ?
                    body.velocity.x < velocity.x ?
                    velocity.x : body.velocity.x : 
                        body.velocity.x > velocity.x ? 
                        velocity.x : body.velocity.x, 
                velocity.y < 0 ? 
                    body.velocity.y < velocity.y ? 
                    velocity.y : body.velocity.y : 
                        body.velocity.y > velocity.y ? 
                        velocity.y : body.velocity.y);
        }

        bool LimitVelocity(){
            return limitVelocity;
        }
    }
}
