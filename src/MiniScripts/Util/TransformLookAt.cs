/*
 * Each frame, turns lookingObject to face either a fixed transform or a car's body, depending on
 * the target type. ChangeTarget replaces the fixed transform at run time.
 */
using Assets.Code;
using Assets.Code.Screens;
using AdvancedInspector;
using com.beltelor.LORVARELLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.Util
{
    class TransformLookAt : MonoBehaviour, IMB_Update {
        [SerializeField] TargetType targetType;
        public enum TargetType { Transform, Player }
        [NotNull, SerializeField] private Transform lookingObject;
        /// <summary>
        /// Shown in the inspector only when the target type is Transform.
        /// </summary>
        [SerializeField, Inspect(nameof(TargetTypeCheck))] private Transform lookAt;
        public void Update() {
            // With several cars, each LookAt replaces the previous one, so the last car decides
            // the facing. With no cars the object does not turn, even in Transform mode.
            foreach (BaseCar car in PlayScreen.carInstance) {
                Transform target = TargetTypeCheck() ? lookAt : car.body.transform;
                lookingObject.LookAt(target);
            }
        }
        public void ChangeTarget(Transform target) {
            lookAt = target;
        }

        private bool TargetTypeCheck() {
            return targetType == TargetType.Transform;
        }
    }
}
