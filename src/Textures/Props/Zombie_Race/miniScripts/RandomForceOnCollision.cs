/*
 * On a 2D collision with an object on a masked layer, gives this Rigidbody2D a random impulse
 * between movementFrom and movementTo, optionally adds the other body's scaled velocity, and
 * applies a random torque impulse.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

namespace Assets.Textures.Props.Zombie_Race.miniScripts {
	class RandomForceOnCollision: MonoBehaviour, IMB_Awake, IMB_OnCollisionEnter2D {
		public LayerMask layerMask = 0;
		public bool inheritVelocity = false;
		public float velocityMultiplierX = 1f;
		public float velocityMultiplierY = 1f;
		public Vector2 movementFrom;
		public Vector2 movementTo;
		public float torqueFrom = 0;
		public float torqueTo = 0;

		Rigidbody2D rBody;

		public void Awake() {
			rBody = gameObject.GetComponent<Rigidbody2D>();
		}

		public void OnCollisionEnter2D(Collision2D collision) {
			// Shifting 1 by the layer index makes that layer's mask bit: layer 8 gives 256, and
			// the result is zero when the mask lacks that bit.
			var layerCheck = (1 << collision.gameObject.layer) & layerMask;

			if (layerCheck == 0) return;

			if (rBody == null) return;

			var movement = new Vector2(
				Random.Range(movementFrom.x, movementTo.x),
				Random.Range(movementFrom.y, movementTo.y)
			);

			if (inheritVelocity) {
				if (collision.rigidbody != null) {
					movement += new Vector2(
						collision.rigidbody.velocity.x * velocityMultiplierX, 
						collision.rigidbody.velocity.y * velocityMultiplierY
					);
				}
			}

			var torque = Random.Range(torqueFrom, torqueTo);

			rBody.AddForce(movement, ForceMode2D.Impulse);

			// Skipped when the drawn torque is zero, as with the default range of 0 to 0.
			if(torque != 0) { 
				rBody.AddTorque(torque, ForceMode2D.Impulse);
			}
		}
		
	}
}
