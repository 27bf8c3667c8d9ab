/*
 * Each time it is enabled, sets every listed Rigidbody2D to the same velocity, replacing whatever
 * velocity each body had.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

namespace Assets.MiniScripts.Util
{
    class Rigidbody2DChangeVelocity : MonoBehaviour, IMB_OnEnable
    {
        [SerializeField] Rigidbody2D[] bodies;
        [SerializeField] Vector2 velocity;
        public void OnEnable() {
            foreach (Rigidbody2D body in bodies) {
                body.velocity = velocity;
            }
        }
    }
}
