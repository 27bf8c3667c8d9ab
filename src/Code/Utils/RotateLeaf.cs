namespace Assets.Code.Utils 
{
    using UnityEngine;

    /// <summary>
    /// This script is designed for leaf movement. It can both rotate and move the 
    /// linked object. It does so in terms of the rigidbody, so it's physics-friendly.
    /// </summary>
    public class RotateLeaf : MonoBehaviour
    {
        public Rigidbody2D body;
        public float speed = 1;

        void Update() {
            var velocity = body.velocity;
            var mag = velocity.magnitude;
            if (mag > 0)
            {
                transform.Rotate(new Vector3(velocity.y,  -velocity.x), 
                     mag * speed * Time.deltaTime);
            }
        }
    }
}
