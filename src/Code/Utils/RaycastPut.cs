using com.beltelor.LORVARELLib.Concurrent;

namespace Assets.Code.Utils
{
    using UnityEngine;

    /// <summary>
    /// Puts the object onto the ground if placed into scene above the ground.
    /// </summary>
    class RaycastPut : MonoBehaviour {
        private void Start()
        {
            ASync.NextFrame(this, run);
        }

        private void run()
        {
            var info = Physics2D.Raycast(transform.position + Vector3.up * 4, -Vector2.up);
            if (info.collider != null)
            {
                transform.position = info.point;
            }
        }
    }
}
