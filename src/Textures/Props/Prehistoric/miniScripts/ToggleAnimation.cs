/*
 * In Start it may flip the object half a turn around one local axis, with the chance set by
 * percentage. The same flips are also exposed for direct calls.
 */
using AdvancedInspector;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

namespace Assets.Textures.Props.Prehistoric.miniScripts {
    public class ToggleAnimation : MonoBehaviour, IMB_Start {
        [SerializeField, Help(HelpType.Info, "Percentage of random Flip\n0 - 0%. 1 - 100%")]
        private float percentage = 0.5f;

        [SerializeField]
        private FlipType randomFlipType;

        /// <summary>
        /// ToggleX turns the object around its Y axis, which mirrors it horizontally; ToggleY turns
        /// it around its X axis.
        /// </summary>
        public void ToggleX() {
            gameObject.transform.Rotate(0f, 180f, 0f, Space.Self);
        }

        public void ToggleY() {
            gameObject.transform.Rotate(180f, 0f, 0f, Space.Self);
        }

        public void Start() {
            // Random.value lies in 0 to 1, so percentage 0.3 flips on about 30% of starts and 1
            // always flips unless the type is None.
            if (Random.value > percentage) return;
            if (randomFlipType == FlipType.FlipX) ToggleX();
            if (randomFlipType == FlipType.FlipY) ToggleY();
        }

        public enum FlipType {
            None,
            FlipX,
            FlipY
        }
    }
}
