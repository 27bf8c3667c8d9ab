using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Data;

namespace Assets.Code.Utils
{
    using UnityEngine;

    /// <summary>
    /// Oscilates transform local rotation (around Z axis) between from and to by 
    /// a sinusoid function
    /// </summary>
    public class SinusoidRotateZ : MonoBehaviour, IMB_Update
    {
        [SerializeField] private float speed = 1;
        [SerializeField] private float from;
        [SerializeField] private float to;
        [SerializeField] private Duration animationOffset;

        public void Update() {
            var value = (Mathf.Sin((Time.time + animationOffset.seconds)*speed) + 1)*.5f;
            transform.localRotation = Quaternion.Euler(0, 0, Mathf.Lerp(from, to, value));
        }
    }
}
