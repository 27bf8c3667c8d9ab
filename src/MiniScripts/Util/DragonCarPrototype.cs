/*
 * Drives a 2D car at a constant rightward speed, with vertical speed from the arrow keys. It fires
 * the selected bullet prefab from the child binding's position in a repeating delayed loop.
 */
using System.Collections;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.Util {
	class DragonCarPrototype: MonoBehaviour {
		[SerializeField, UsedImplicitly]
		Rigidbody2D carBody;
		[SerializeField, UsedImplicitly]
		float forceVertical;
		[SerializeField, UsedImplicitly]
		float forceRight;

		[SerializeField, UsedImplicitly]
		GameObject[] bullets;

		[SerializeField, UsedImplicitly]
		float bulletShootDelay;
		
		Transform shootPostion;
		DragonCarPrototypeBindings shootingBindings;

		int currentBullet;

		void Start() {
			shootingBindings = GetComponentInChildren<DragonCarPrototypeBindings>();
			shootPostion = shootingBindings.transform;
			StartCoroutine("FireBullet");
		}

		public void AddBulletUpgrade(int amount) {
			// A step that would leave the array is dropped, not clamped: with three bullets at
			// index 2, adding 1 keeps index 2.
			if (currentBullet + amount >= 0 && currentBullet + amount < bullets.Length)
				currentBullet += amount;
		}

		void FixedUpdate() {
			float velo = 0f;
			if (Input.GetKey(KeyCode.UpArrow))
				velo = forceVertical;
			// Down is checked after Up, so holding both keys moves the car down.
			if (Input.GetKey(KeyCode.DownArrow))
				velo = -forceVertical;
			carBody.velocity = new Vector2(forceRight, velo);
		}

		IEnumerator FireBullet() {
			Instantiate(bullets[currentBullet], shootPostion.position, Quaternion.identity);
			shootingBindings.prefireParticles.Play();
			yield return new WaitForSeconds(bulletShootDelay);
			// Each run starts the next run by name after the delay, so the shooting repeats for as
			// long as the coroutine chain keeps going.
			StartCoroutine("FireBullet");
		}
	}
}
