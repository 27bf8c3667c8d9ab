/*
 * Flips a GameObject's active state over and over, waiting each entry of intervals in turn and
 * wrapping back to the first; ToggleRepeatedly starts this loop once from Start.
 */
using System.Collections;
using UnityEngine;
using com.beltelor.LORVARELLib.Components.Interfaces;

namespace Assets.Code.Utils
{
    public class ToggleRepeatedly : ToggleRepeatedlyBase, IMB_Start
    {
        public void Start()
        {
            StartCoroutine(run());
        }
    }

    public abstract class ToggleRepeatedlyBase : MonoBehaviour
    {
        public float[] intervals = new[] { 1f, 1f };
        public GameObject objectToToggle;

        internal IEnumerator run()
        {
            for (var i = 0;; i++)
            {
                yield return new WaitForSeconds(intervals[i]);
                // Setting i to -1 lets the loop's i++ bring it back to 0, so with intervals {1, 2}
                // the waits run 1, 2, 1, 2 and so on; intervals needs at least one entry.
                if (i + 1 == intervals.Length) i = -1;
                // A destroyed or missing target ends the coroutine instead of toggling.
                if (objectToToggle == null) yield break;
                objectToToggle.SetActive(!objectToToggle.activeSelf);
            }
        }
    }
}
