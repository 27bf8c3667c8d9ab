/*
 * Moves the local position back and forth between a base point and base plus offset along a sine
 * wave driven by unscaled time, so it keeps moving when timeScale is zero. The base is customPos
 * when set, otherwise the local position captured in Start.
 */
namespace Assets.Code.Utils
{
    using com.beltelor.LORVARELLib.Components.Interfaces;
    using com.beltelor.LORVARELLib.Functional;
    using UnityEngine;

    /// <summary>
    /// Oscilates transform position between local position and an offset by a sinusoid function.
    /// </summary>
    public class SinusoidMove : MonoBehaviour, IMB_Start
    {
        [SerializeField] float speed = 1;
        [SerializeField] public Vector3 offset = new Vector3(5, 0);
        public Option<Vector3> customPos = F.none<Vector3>();

        Vector3 from;
        float timeShift;
        bool timeshiftSet;
        bool started;

        public void Start()
        {
            from = transform.localPosition;
            started = true;
            // A random phase is chosen only if setTimeShift was not called before Start.
            if (!timeshiftSet) {
                setTimeShift(Random.value);
            }
        }

        void Update() {
            var fromPos = customPos.isSome ? customPos.get : from;
            // Adding 1 and halving maps the sine into 0..1; one full cycle takes 2π / speed
            // seconds, about 6.28 s at speed 1.
            transform.localPosition = Vector3.Lerp(
                fromPos, fromPos + offset,
                (Mathf.Sin(Time.unscaledTime * speed + timeShift) + 1) * .5f);
        }

        public void setTimeShift(float t)
        {
            timeshiftSet = true;
            // t is a fraction of a cycle, turned into radians.
            timeShift = t * Mathf.PI * 2;
            // Applies the new phase at once, but only after Start has set from.
            if (started) Update();
        }
    }
}
