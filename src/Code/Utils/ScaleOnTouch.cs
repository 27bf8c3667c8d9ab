/*
 * Snaps objectToScale to touchScale while any collider on a layer in mask touches this object, and
 * eases it back to its original scale once contact ends. The collision callbacks reset
 * framesSinceCollide, and FixedUpdate counts physics steps from there to choose between holding
 * and easing.
 */
namespace Assets.Code.Utils
{
    using AdvancedInspector;
    using UnityEngine;
    using com.beltelor.LORVARELLib.Extensions;

    /// <summary>
    /// Enables one scale when the object is touching and scales it back
    /// when it doesn't  using lerping. Takes into account all the colliders that 
    /// touch the object.
    /// </summary>
    [AdvancedInspector(true)]
    class ScaleOnTouch : MonoBehaviour
    {
        [Help("objectHelp")] public Transform objectToScale;
        public Vector3 touchScale = Vector3.one;
        public LayerMask mask = ~0;
        public float scaleBackSpeed = 5;

        /// <summary>
        /// Starts well above the threshold so the object begins untouched.
        /// </summary>
        private int framesSinceCollide = 100;
        private Vector3 originalScale;

        void Start() {
            if (objectToScale == null) objectToScale = transform;
            originalScale = objectToScale.localScale;
            // touchScale acts as a factor on the original scale: original (2, 2, 1) with
            // touchScale (1.2, 0.8, 1) gives (2.4, 1.6, 1).
            touchScale = Vector3.Scale(originalScale, touchScale);
        }

        void FixedUpdate() {
            // Contact counts as ongoing for up to two physics steps after the last collision
            // callback.
            if (framesSinceCollide <= 2)
            {
                objectToScale.localScale = touchScale;
            }
            else
            {
                // Lerping by a fixed fraction each step gives an exponential approach: with
                // scaleBackSpeed 5 and a 0.02 s step, a tenth of the remaining gap closes per
                // step.
                objectToScale.localScale = Vector3.Lerp(objectToScale.localScale, originalScale,
                    Time.fixedDeltaTime*scaleBackSpeed);
            }
            framesSinceCollide++;
        }

        void OnCollisionEnter2D(Collision2D collision)
        {
            collide(collision);
        }

        void OnCollisionStay2D(Collision2D collision)
        {
            collide(collision);
        }

        void collide(Collision2D collision)
        {
            if (framesSinceCollide == 0) return;
            // Shifts 1 by the other object's layer index and tests that bit in mask, ignoring
            // layers not selected.
            if ((1 << collision.gameObject.layer & mask) == 0) return;
            framesSinceCollide = 0;
        }

        /// <summary>
        /// Inspector help shown next to objectToScale through the Help attribute.
        /// </summary>
        HelpItem objectHelp()
        {
            if (!objectToScale)
            {
                return new HelpItem(HelpType.Error, "Object To Scale not set");
            }
            else if (objectToScale.gameObject.GetComponent<Collider2D>() != null || objectToScale.gameObject.GetComponent<Collider>() != null)
            {
                return new HelpItem(HelpType.Warning, "Object To Scale should not contain Colliders");
            }
            return null;
        }
    }
}
