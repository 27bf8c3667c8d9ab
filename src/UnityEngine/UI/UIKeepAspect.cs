/*
 * Holds a RectTransform at a stored width-to-height ratio by rewriting one side of its sizeDelta
 * whenever its dimensions change.
 */
using UnityEngine;
using AdvancedInspector;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
    [AdvancedInspector(true)]
    [RequireComponent(typeof(RectTransform))]
    public class UIKeepAspect : UIBehaviour {
        public enum Type {
            RESIZE_WIDTH,
            RESIZE_HEIGHT
        }

        public Type resizeType;
        public float ratio = 1;
        private RectTransform rt;

        /// <summary>
        /// Inspector button that captures the current ratio; a 300 by 150 rect gives 2.
        /// </summary>
        [Inspect]
        void calculateRatio() {
            var rt = GetComponent<RectTransform>();
            ratio = rt.rect.width / rt.rect.height;
        }

        protected override void OnRectTransformDimensionsChange() {
            if (rt == null) {
                rt = GetComponent<RectTransform>();
            }

            var size = rt.sizeDelta;
            // Only the chosen side changes: with ratio 2 and width 300, RESIZE_HEIGHT sets the
            // height to 150.
            if (resizeType == Type.RESIZE_HEIGHT) {
                size.y = rt.rect.width / ratio;
            } else if (resizeType == Type.RESIZE_WIDTH) {
                size.x = rt.rect.height * ratio;
            }

            rt.sizeDelta = size;
        }
    }
}
