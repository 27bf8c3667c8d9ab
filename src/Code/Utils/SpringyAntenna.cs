/*
 * Drags a chain of transforms behind the first element like a spring: each link sits a fixed
 * length from its predecessor, its angle eased between its own direction last frame and the angle
 * carried down the chain. Awake records starting positions and lays out the chain once; Update
 * repeats the layout each frame. elements must hold at least one entry.
 */
namespace Assets.Code.Utils
{
    using com.beltelor.LORVARELLib.Components.Interfaces;
    using com.beltelor.LORVARELLib.Extensions;
    using UnityEngine;

    public class SpringyAntenna : MonoBehaviour, IMB_Update, IMB_Awake
    {
        [SerializeField] private Transform[] elements;
        [SerializeField] private float distance;
        [SerializeField] private float speed;

        Vector3[] lastPositions;

        public void Awake()
        {
            lastPositions = elements.map(el => el.position);
            updatePositions();
        }

        public void Update()
        {
            updatePositions();
        }

        private void updatePositions()
        {
            var currentAngle = elements[0].eulerAngles.z;
            // Every link uses the same length, the first element's world X scale times distance.
            var length = elements[0].lossyScale.x * distance;
            for (var index = 1; index < elements.Length; index++)
            {
                var go = elements[index];
                var prev = elements[index - 1];

                var lastPosition = lastPositions[index];
                var r2 = prev.position;
                var d = lastPosition - r2;

                // Direction, in degrees, from the predecessor to where this link was last frame.
                var angle = Mathf.Atan2(d.y, d.x)*Mathf.Rad2Deg;

                // LerpAngle clamps its fraction to 0..1, so a small deltaTime*speed keeps last
                // frame's direction and a value of 1 or more snaps to the angle passed down the
                // chain.
                currentAngle = Mathf.LerpAngle(angle, currentAngle, Time.deltaTime*speed);

                var rad = currentAngle*Mathf.Deg2Rad;
                var position = r2 + new Vector3(Mathf.Cos(rad), Mathf.Sin(rad))*length;
                go.position = position;

                go.rotation = Quaternion.Euler(0, 0, currentAngle);

                // Stored so the next frame eases from this position.
                lastPositions[index] = position;
            }
        }
    }
}
