/*
 * Applies the chosen transparency sort mode to the referenced camera once, on Start; camera must
 * be assigned.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using JetBrains.Annotations;

namespace Assets.Code.Utils
{
    using UnityEngine;

    public class SetCameraTransparencySortMode : MonoBehaviour, IMB_Start
    {
        [SerializeField, NotNull] private Camera camera;
        [SerializeField] private TransparencySortMode sortMode;

        public void Start() => camera.transparencySortMode = sortMode;
    }
}
