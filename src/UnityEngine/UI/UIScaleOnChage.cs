/*
 * Scales a UI element uniformly by comparing its current width or height with a stored reference
 * size, and recomputes the scale whenever its RectTransform dimensions change.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using AdvancedInspector;


namespace UnityEngine.UI {
    [AdvancedInspector(true)]
    [RequireComponent(typeof(RectTransform))]
    public class UIScaleOnChage : UIBehaviour {
        public enum Type {
            ON_WIDTH,
            ON_HEIGHT
        }

        public Type constraintType;
        public float target = 1;
        private RectTransform rt;

        /// <summary>
        /// Inspector button that stores the current width or height, as chosen by constraintType,
        /// as the size at which the scale is 1.
        /// </summary>
        [Inspect]
        void calculateTarget() {
            var rt = GetComponent<RectTransform>();
            if (constraintType == Type.ON_WIDTH) {
                target = rt.rect.width;
            } else {
                target = rt.rect.height;
            }
        }

        protected override void OnRectTransformDimensionsChange() {
            if (rt == null) {
                rt = GetComponent<RectTransform>();
            }

            float s;
            if (constraintType == Type.ON_WIDTH) {
                s = rt.rect.width / target;
            } else {
                s = rt.rect.height / target;
            }
            // All three axes get the same factor; for example, target 100 and width 200 give scale
            // 2.
            transform.localScale = Vector3.one * s;
        }
    }
}
