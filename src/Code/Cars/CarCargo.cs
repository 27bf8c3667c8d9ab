/*
 * Drops a cargo object under gravity and keeps it inside a box defined in the parent's local
 * space, so the cargo follows the parent as it moves and tilts.
 */
using UnityEngine;

namespace Code.Cars {
    public class CarCargo : MonoBehaviour {
        [SerializeField]
        private Vector2 cargoSize = new Vector2(0.5f, 0.5f);
        private float colBoxClampXfrom;
        private float colBoxClampXto;
        private float colBoxClampYfrom;
        private float colBoxClampYto;
        static readonly Vector2 acceleration = new Vector2(0, -9.8f);

        private Transform parent;
        private Transform _transform;
        Vector2 velocity;
        Vector2 position;
        const float EPS = 0.0001f;
        [SerializeField] Rect collisionBox;

        private void Start() {
            parent = transform.parent;
            _transform = transform;
            // cargoSize is taken off each side of the box; for example, a box at x 0 with width 4
            // and cargoSize.x 0.5 clamps x to the range -1.5 to 1.5.
            colBoxClampXfrom = collisionBox.x - collisionBox.width / 2 + cargoSize.x;
            colBoxClampXto = collisionBox.x + collisionBox.width / 2 - cargoSize.x;
            colBoxClampYfrom = collisionBox.y - collisionBox.height / 2 + cargoSize.y;
            colBoxClampYto = collisionBox.y + collisionBox.height / 2 - cargoSize.y;
        }

        private void Update() {
            var deltaTime = Time.deltaTime;
            velocity += deltaTime * acceleration;
            position += deltaTime * velocity;
            var parentPos = parent.position;
            // position is an offset from the parent in world space; converting it to local space
            // lets the clamp follow the parent's rotation and scale.
            var localPos = parent.InverseTransformPoint(parentPos + (Vector3)position);
            var clampedPosition =
                new Vector2(
                    Mathf.Clamp(localPos.x, colBoxClampXfrom, colBoxClampXto),
                    Mathf.Clamp(localPos.y, colBoxClampYfrom, colBoxClampYto)
                );
            var worldPos = parent.TransformPoint(clampedPosition) - parentPos;
            // Velocity is zeroed only when the clamp pushed the cargo upward in world space; any
            // other correction keeps the velocity.
            if (worldPos.y > position.y + EPS)
                velocity = Vector2.zero;
            position = worldPos;
            _transform.localPosition = clampedPosition;
        }
    }
}
