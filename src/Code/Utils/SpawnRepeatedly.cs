/*
 * Spawns a copy of prefab at this object's position and rotation every delay seconds of physics
 * time, until count copies exist, then removes this component.
 */
using com.beltelor.LORVARELLib.Concurrent;

namespace Assets.Code.Utils 
{
    using UnityEngine;

    /// <summary>
    /// Periodically spanws an object of the same type.
    /// </summary>
    public class SpawnRepeatedly : MonoBehaviour {

        public float delay = 1;
        public GameObject prefab;

        public int count = 10;
        int spawned = 0;
        float elapsed;

        void OnEnable() {
            
        }

        void FixedUpdate() {
            if (spawned >= count || prefab == null) {
                // Destroying this removes only the component; the game object and its spawned
                // copies stay.
                Destroy(this);
                return;
            }

            elapsed += Time.fixedDeltaTime;
            if (elapsed > delay) {
                // Subtracting instead of zeroing keeps the leftover time, so spawns stay delay
                // apart on average.
                elapsed -= delay;
                var copy = GameObject.Instantiate(prefab);
                copy.transform.position = transform.position;
                copy.transform.rotation = transform.rotation;
                spawned++;
            }
        }

    }
}
