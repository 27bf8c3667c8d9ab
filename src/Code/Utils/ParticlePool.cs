/*
 * Keeps one game object pool per particle prefab, created on that prefab's first borrow and reused
 * afterwards; each borrow returns an instance wrapped in a Disposable for returning it.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Pools;
using Smooth.Dispose;
using UnityEngine;
using Unit = com.beltelor.LORVARELLib.Functional.Unit;

namespace Assets.Code.Utils {
  static class ParticlePool {
    private static readonly Dictionary<PooledParticles, GameObjectPool<PooledParticles>> dict =
      new Dictionary<PooledParticles, GameObjectPool<PooledParticles>>();

    public static Disposable<PooledParticles> borrow(PooledParticles prefab) {
      GameObjectPool<PooledParticles> pool;
      if (!dict.TryGetValue(prefab, out pool)) {
        pool = GameObjectPool.a(
          GameObjectPool.Init<PooledParticles>.withReparenting(
            $"{nameof(PooledParticles)} - {prefab}",
            () => {
              var go = Object.Instantiate(prefab);
              // Pooled copies survive scene loads, like the static dictionary that holds their
              // pools.
              Object.DontDestroyOnLoad(go.gameObject);
              return go;
            }
          )
        );
        dict[prefab] = pool;
      }
      return pool.BorrowDisposable();
    }
  }
}
