/*
 * Each physics step shows or hides every health sprite by comparing the sibling MonsterHealth's hp
 * with the threshold at the same index.
 */
using Assets.Textures.AlienBlue.test_scripts;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;

namespace Assets.Textures.Props.Zombie_Race.miniScripts.Health_manager {
	[RequireComponent(typeof(MonsterHealth))]
	class MonsterHealthBarController: MonoBehaviour, IMB_Awake, IMB_FixedUpdate {
		public SpriteRenderer[] sprites;
		/// <summary>
		/// It needs at least as many entries as sprites, matched by index.
		/// </summary>
		public int[] onHpDisable;

		MonsterHealth mh;

		public void Awake() {
			mh = gameObject.GetComponent<MonsterHealth>();
		}

		public void FixedUpdate() {
			int spriteIndex = 0;
			foreach(var sprRend in sprites) {
				ControlHealthSprite(onHpDisable[spriteIndex], sprRend);
				spriteIndex++;
			}
		}

		void ControlHealthSprite(int hp, SpriteRenderer sr) {
			// A sprite stays visible only while hp is strictly above its threshold: with threshold
			// 2, hp 3 shows it and hp 2 hides it.
			if (mh.hp.value > hp) {
				sr.enabled = true;
			} else {
				sr.enabled = false;
			}
		}
		
	}
}
