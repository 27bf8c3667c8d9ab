/*
 * When the event fires, spawns a prefab at a given transform or at this object's position,
 * optionally parents it here, and gives every sprite renderer in the clone this object's sprite.
 * Start caches the renderer that onEvent reads.
 */
using AdvancedInspector;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.MiniScripts.CodeEvents {
	[AddComponentMenu("")]
	class SpawnInheriteSprite : 
		modules.code_events.Events.CodeEvent,
		IMB_Start
	{
		[SerializeField, NotNull] GameObject toSpawn;
		[SerializeField] bool inObject;
		[SerializeField, Help(HelpType.Info,"If position is not set it will spawn on object pivot.")] Transform position;
		
		/// <summary>
		/// Empty when this object has no SpriteRenderer, so clones then keep their own sprites.
		/// </summary>
		Option<SpriteRenderer> _sr;

		public void Start() {
			_sr = gameObject.GetComponentSafe<SpriteRenderer>();
		}
		
		public override void onEvent() {
			// Unity's bool test on Transform falls back to the pivot when the field is unassigned
			// or destroyed.
			var clone = Object.Instantiate(toSpawn, position? position.position : transform.position , Quaternion.identity);
			if (inObject) clone.transform.parent = gameObject.transform;
			foreach (SpriteRenderer sourceRenderer in _sr) {
				SpriteRenderer[] sprites = clone.GetComponentsInChildren<SpriteRenderer>();
				foreach (SpriteRenderer sprite in sprites) {
					sprite.sprite = sourceRenderer.sprite;
				}
			}
		}
	}
}
