/*
 * Exposes one-argument methods that set or clear position constraints on the attached Rigidbody2D;
 * Awake must run first to cache rb.
 */
namespace Assets.Code.Utils
{
    using com.beltelor.LORVARELLib.Components.Interfaces;
    using UnityEngine;

    [RequireComponent(typeof(Rigidbody2D))]
    public class Rigidbody2DUnityEventHelper : MonoBehaviour, IMB_Awake
    {
        private Rigidbody2D rb;

        public void Awake() {
            rb = GetComponent<Rigidbody2D>();
        }

        public void freezePositionX(bool freeze) => freezePosition(freeze, RigidbodyConstraints2D.FreezePositionX);
        public void freezePositionY(bool freeze) => freezePosition(freeze, RigidbodyConstraints2D.FreezePositionY);
        public void freezePosition(bool freeze, RigidbodyConstraints2D constraint)
        {
            // OR sets just this flag and AND with its complement clears just this flag, so other
            // constraints such as frozen rotation stay as they were.
            if (freeze) rb.constraints |= constraint;
            else rb.constraints &= ~constraint;
        }
    }
}
