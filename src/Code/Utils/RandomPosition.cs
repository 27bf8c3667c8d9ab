namespace Assets.Code.Utils 
{
    using UnityEngine;

    /// <summary>
    /// Moves transform to a random position in box defined by start and end.
    /// </summary>
    public class RandomPosition : MonoBehaviour {
        public Vector3 start;
        public Vector3 end;

        void Awake() {
            this.transform.localPosition = new Vector3(
                Mathf.Lerp(start.x, end.x, Random.value),
                Mathf.Lerp(start.y, end.y, Random.value),
                Mathf.Lerp(start.z, end.z, Random.value)
            );
        }
    }
}
