/*
 * Supplies a coin GameObjectPool that is built only on the first read of pool, not in the
 * constructor, with each pooled coin made by instantiating coinPrefab.
 */
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Pools;
using UnityEngine;

public class CoinPool : MonoBehaviour {
  [SerializeField] private GameObject coinPrefab;

  readonly LazyVal<GameObjectPool<GameObject>> _pool;

  public GameObjectPool<GameObject> pool => _pool.strict;

  CoinPool() {
    _pool = F.lazy(() => GameObjectPool.a(
      GameObjectPool.Init<GameObject>.withReparenting(
        $"{nameof(CoinPool)} Coins", () => Instantiate(coinPrefab)
      )
    ));
  }
}
