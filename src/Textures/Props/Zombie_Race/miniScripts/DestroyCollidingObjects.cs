/*
 * Destroys any object that collides with this one when that object's layer is in layerMask; layer
 * 8, for example, needs bit 1<<8 = 256 set, and the default empty mask destroys nothing.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

namespace Assets.Textures.Props.Zombie_Race.miniScripts {
    class DestroyCollidingObjects : MonoBehaviour, IMB_OnCollisionEnter2D {
        public LayerMask layerMask = (LayerMask)0;

        public void OnCollisionEnter2D(Collision2D collision) {
            // If it is a match for this layer
            int layer = collision.gameObject.layer;
            if (((1 << layer) & layerMask) == 0)
                return;

            Destroy(collision.gameObject);
        }
    }
}
