  /*
   * When fired, this event rebuilds a 2D rigidbody's constraints from three inspector toggles.
   */
  using Assets.modules.code_events.Events;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;

namespace Assets.MiniScripts.CodeEvents {
    class SetRigidbody2DConstraints : CodeEvent {
        [SerializeField] private Rigidbody2D body;
        [SerializeField] private bool xPos;
        [SerializeField] private bool yPos;
        [SerializeField] private bool zRot;
        
        public override void onEvent() {
            // The whole mask is assigned, so any axis left unchecked is unfrozen, including
            // constraints set elsewhere earlier.
            body.constraints = (xPos ? RigidbodyConstraints2D.FreezePositionX : RigidbodyConstraints2D.None)
                | (yPos ? RigidbodyConstraints2D.FreezePositionY : RigidbodyConstraints2D.None)
                | (zRot ? RigidbodyConstraints2D.FreezeRotation : RigidbodyConstraints2D.None);
        }
    }
}
