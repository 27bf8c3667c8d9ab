/*
 * Static helper that borrows pooled particle objects, moves them to a point, emits a burst and
 * hands them back after five seconds. init must run before smoke or splash, because it creates the
 * default pools. initWorld replaces the tag-specific pools and keeps one pool per prefab through
 * poolCache. splash chooses a pool and a particle multiplier from the collider's tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Pools;

using UVector3 = UnityEngine.Vector3;
using UObject = UnityEngine.Object;
using UGameObject = UnityEngine.GameObject;
using UCollider2D = UnityEngine.Collider2D;
using UMath = UnityEngine.Mathf;
using UParticleSystem = UnityEngine.ParticleSystem;

namespace Assets.Code {
	public static class WaterSplash {
		static GameObjectPool<UGameObject> simpleSplashPool;
		static GameObjectPool<UGameObject> smokePool;
		/// <summary>
		/// Starts empty, so splash uses the simple pool until initWorld has run.
		/// </summary>
		static Tpl<WorldBindingLevelPart.SplashParticleData, GameObjectPool<UGameObject>>[] tagSplashPools = new Tpl<WorldBindingLevelPart.SplashParticleData, GameObjectPool<UGameObject>>[0];

		static readonly Dictionary<UGameObject, GameObjectPool<UGameObject>> poolCache =
			new Dictionary<UGameObject, GameObjectPool<UGameObject>>();

		public static void init(UGameObject prefabSplash, UGameObject prefabSmoke) {
			simpleSplashPool = createPool(prefabSplash, "Simple splash pool");
			smokePool = createPool(prefabSmoke, "Smoke pool");
		}

		/// <summary>
		/// poolCache keeps pools across calls, so a prefab that appears in a later world reuses its
		/// existing pool.
		/// </summary>
		public static void initWorld(List<WorldBindingLevelPart.SplashParticleData> splashParticles) {
			tagSplashPools = (
				from spd in splashParticles
				let pool = poolCache.getOrUpdate(spd.particle, () => createPool(spd.particle, "Splash pool"))
				select F.t(spd, pool)
			).ToArray();
		}

		static GameObjectPool<UGameObject> createPool(UGameObject prefab, string poolName) =>
			GameObjectPool.a(GameObjectPool.Init<UGameObject>.withReparenting(poolName, () => {
				var go = UObject.Instantiate(prefab);
				// DontDestroyOnLoad keeps the pooled objects alive across scene loads.
				UObject.DontDestroyOnLoad(go);
				return go;
			}, null, null, true, null));

		public static void smoke(UVector3 position) { emitParticles(smokePool, position, 5); }

		public static void splash(UCollider2D collider, UVector3 position, float strength) {
			var particleCountMultiplier = 10f;
			var splashPool = simpleSplashPool;
			// The loop does not stop at a match, so when several entries match the tag, the last
			// one wins.
			for (var i = 0; i < tagSplashPools.Length; i++) {
				if (collider.CompareTag(tagSplashPools[i]._1.tag)) {
					splashPool = tagSplashPools[i]._2;
					particleCountMultiplier = tagSplashPools[i]._1.emitCountMultiplier;
				}
			}

			// For example, with the default multiplier of 10, strength 0.4 gives 4 particles and
			// nothing is emitted, while strength 0.6 gives 6.
			var particleCount = UMath.RoundToInt(strength * particleCountMultiplier);
			if (particleCount < 5) return;
			emitParticles(splashPool, position, particleCount);
		}

		static void emitParticles(GameObjectPool<UGameObject> pool, UVector3 position, int count) {
			var go = pool.BorrowDisposable();
			go.value.transform.position = position;
			var parsys = go.value.GetComponentInChildren<UParticleSystem>();

			parsys.Emit(count);
			// Disposing the borrowed handle after five seconds hands the object back to the pool.
			ASync.WithDelay(5f, () => go.Dispose());
		}
	}
}
