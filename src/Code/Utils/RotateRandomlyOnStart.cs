/*
 * On Start, optionally clears the local rotation, then adds a random rotation about Z, in degrees,
 * between from and to.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;

namespace Assets.Code.Utils
{
    using UnityEngine;

    /// <summary>
    /// Rotates zRotation randomly around Z transform of game object.
    /// </summary>
    public class RotateRandomlyOnStart : MonoBehaviour, IMB_Start
    {
        [SerializeField] private float from;
        [SerializeField] private float to;
        [SerializeField] private bool resetRotation = true;

        public void Start() {
            if (resetRotation)
            {
                transform.localRotation = Quaternion.identity;
            }
            // Without the reset, this angle is added on top of whatever rotation the object
            // already had.
            transform.Rotate(0, 0, Random.Range(from, to), Space.Self);
        }
    }
}
