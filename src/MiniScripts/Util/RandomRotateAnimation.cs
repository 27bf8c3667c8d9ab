/*
 * Spins the object at a constant rate picked at random once in Start.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

namespace Assets.MiniScripts.Util
{
    class RandomRotateAnimation : MonoBehaviour, IMB_Update, IMB_Start
    {
        [SerializeField] Space space = Space.Self;
        [SerializeField] Vector3 startRotation;
        [SerializeField] Vector3 endRotation;
        /// <summary>
        /// Degrees per second on each axis, each drawn between the matching start and end values.
        /// </summary>
        Vector3 rotation;

        public void Start() {
            rotation = new Vector3(
                UnityEngine.Random.Range(startRotation.x, endRotation.x),
                UnityEngine.Random.Range(startRotation.y, endRotation.y),
                UnityEngine.Random.Range(startRotation.z, endRotation.z)
            );
        }

        public void Update() {
            // Scaling by deltaTime keeps the speed frame-rate independent; a z rate of 90 gives a
            // quarter turn per second, in the chosen space.
            transform.Rotate(rotation*Time.deltaTime, space);
        }
    }
}
