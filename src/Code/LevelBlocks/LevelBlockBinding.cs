/*
 * Marks out a level block with start, end and spawn points, which must be direct children lying at
 * Z 0. It keeps the block hidden until activate is called, draws its death line in the editor, and
 * can remove biker cars inside it.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
using AdvancedInspector;
using Assets.Code;
using com.beltelor.LORVARELLib.Extensions;
using Smooth.Pools;

namespace Code.LevelBlocks {
    public class LevelBlockBinding : MonoBehaviour, IMB_Awake, IMB_OnValidate, IMB_OnDrawGizmosSelected {
        [JetBrains.Annotations.NotNull, HelpAttribute("errorMsg")]
        public Transform startPos;

        [JetBrains.Annotations.NotNull, HelpAttribute("errorMsg")]
        public Transform endPos;

        [JetBrains.Annotations.NotNull, HelpAttribute("errorMsg")]
        public Transform spawnPos;

        private bool shouldDisableOnAwake = true;

        public float deathOffset = -40;

        /// <summary>
        /// Feeds the inspector help box. Missing references are reported first, since the parent
        /// check would dereference them; otherwise each point must have this transform as its
        /// direct parent.
        /// </summary>
        private HelpItem errorMsg() {
            if (refNotSet) {
                return new HelpItem(HelpType.Error, "Missing references");
            }

            else {
                bool correctHierarchy = isParent(startPos) && isParent(endPos) && isParent(spawnPos);
                if (!correctHierarchy)
                    return new HelpItem(HelpType.Error, "One of the fields parent is not this object");
            }

            return null;
        }

        private bool isParent(Transform trans) {
            return trans.parent == transform;
        }

        /// <summary>
        /// activate clears the flag before SetActive(true), so when Awake first runs on an inactive
        /// object it leaves the block enabled; a block that starts active hides itself here.
        /// </summary>
        public void Awake() {
            if (shouldDisableOnAwake) {
                this.gameObject.SetActive(false);
            }
        }

        /*
            LevelBlock spawn points have a positional constraint.
            All spawn points must have Z axis 0, so it is forced to zero here.
        */
        public void OnValidate() {
            resetAxisZ(startPos);
            resetAxisZ(endPos);
            resetAxisZ(spawnPos);
        }

        private static void resetAxisZ(Transform trans) {
            if (trans != null && trans.position.z != 0f) {
                var newPos = new Vector3(trans.position.x, trans.position.y, 0);
                trans.position = newPos;
            }
        }

        public void destroyEnemyBikers() {
            // The true argument includes inactive children, and the pooled list is returned when
            // the using block ends.
            using (var cars = ListPool<Car>.Instance.BorrowDisposable()) {
                GetComponentsInChildren(true, cars.value);
                foreach (var car in cars.value)
                    if (car.isMotorcycleOn)
                        Destroy(car.gameObject);
            }
        }

        private bool refNotSet =>
            (startPos == null || endPos == null) || (spawnPos == null);

        public void OnDrawGizmosSelected() {
            if (startPos == null || endPos == null)
                return;
            var startPosition = startPos.position;
            var endPosition = endPos.position;
            var fixedStartPosition = new Vector3(startPosition.x, startPosition.y + deathOffset, startPosition.z);
            // Both ends use the start point's height and depth; for example, start y 10 with
            // deathOffset -40 draws the red line at y -30 from start x to end x.
            var fixedEndPosition = new Vector3(endPosition.x, startPosition.y + deathOffset, startPosition.z);

            Debug.DrawLine(fixedStartPosition, fixedEndPosition, Color.red);
        }

        public void activate() {
            shouldDisableOnAwake = false;
            this.gameObject.SetActive(true);
        }
    }
}
