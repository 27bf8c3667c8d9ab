/*
 * Spawns a prefab at this object's position and rotation when it is destroyed, but only while the
 * play screen is in its PLAYING state and the application is not quitting.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

namespace Assets.Code.Utils
{
    public class SpawnOnDestroy : MonoBehaviour, IMB_OnDestroy, IMB_OnApplicationQuit
    {
        [SerializeField] GameObject prefab;

        bool isQuitting;
        
        public void OnDestroy()
        {
            if (isQuitting || !Screens.PlayScreen.instance.exists(
                    ps => ps.playState.value == Screens.PlayScreen.PlayState.PLAYING)
            ) return;

            var go = Instantiate(prefab);
            go.transform.localPosition = transform.position;
            go.transform.localRotation = transform.rotation;
        }

        public void OnApplicationQuit()
        {
            // Set here so destruction during shutdown spawns nothing.
            isQuitting = true;
        }
    }
}
