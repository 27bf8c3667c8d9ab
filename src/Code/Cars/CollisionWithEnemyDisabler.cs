/*
 * Temporarily turns off the body's floaters on sustained enemy contact: after collisionFrames
 * consecutive physics steps touching enemy layers, floaters go off and triggers on; after at least
 * disabledFrames steps, it swaps back once triggers no longer touch those layers.
 */
using UnityEngine;
using unity_setting_handles;

namespace Assets.Code.Cars
{
    public class CollisionWithEnemyDisabler : MonoBehaviour
    {
        public Rigidbody2D body;
        public GameObject floaters;
        public Rigidbody2D triggers;

        public int collisionFrames;
        public int disabledFrames;
        
        readonly int layerMask = Layers.Enemy_Wheel.mask | Layers.Enemy.mask;
        bool disabled;
        int disabledFor;
        int collidingFor;

        void FixedUpdate()
        {
            if (!disabled)
            {
                // Any step without contact resets the count, so only consecutive touching steps
                // disable; with collisionFrames 0 or 1 the first touching step does.
                if (body.IsTouchingLayers(layerMask))
                {
                    collidingFor++;
                    if (collidingFor >= collisionFrames)
                    {
                        changeState(true);
                    }
                }
                else
                {
                    collidingFor = 0;
                }
            }
            else
            {
                disabledFor++;
                if (disabledFor >= disabledFrames)
                {
                    // Stays disabled while triggers overlap enemies; disabledFor keeps counting
                    // meanwhile.
                    if (!triggers.IsTouchingLayers(layerMask))
                    {
                        changeState(false);
                    }
                }
            }
        }

        /// <summary>
        /// Resets both counters so each state starts counting from zero.
        /// </summary>
        void changeState(bool disable)
        {
            disabled = disable;
            disabledFor = 0;
            collidingFor = 0;
            floaters.SetActive(!disable);
            triggers.gameObject.SetActive(disable);
        }
    }
}
