/*
 * Spawns one randomly chosen prefab when the scene starts, at this object's position.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace Assets.Code.Utils
{
    public class RandomObjectSpawner : MonoBehaviour, IMB_Start
    {
        public bool inheritTransform = true;
        [SerializeField] bool inheritRotation;
        [SerializeField] GameObject[] prefabs;

        public void Start()
        {
            // With no prefabs set, it only logs a warning.
            if (prefabs == null || prefabs.Length == 0)
            {
                Log.d.warn($"No prefabs set for {nameof(RandomObjectSpawner)} in game object '{name}'.");
                return;
            }

            // Random.Range with int arguments excludes the upper bound, so the index always stays
            // inside the array, e.g. 0 to 2 for three prefabs.
            var go = Instantiate(prefabs[Random.Range(0, prefabs.Length)]);

            if (inheritTransform == false)
            {
                go.transform.parent = null;
                go.transform.position = gameObject.transform.position;
            }
            else
            {
                go.transform.parent = transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                
                // Rotation is only reset when parented; the detached branch keeps the prefab's own
                // rotation and scale.
                if (inheritRotation == false)
                {
                    go.transform.localRotation = Quaternion.identity;
                }
            }
        }
    }
}
