/*
 * Spawns one prefab, picked at random from the level part's prefab pool, as a child of this
 * object. SwapBase handles the lookup and the choice.
 */
using System.Collections.Generic;
using Assets.Code;
using com.beltelor.LORVARELLib.Extensions;

namespace Code.AssetSwappers {
  public class PrefabSwap :
    SwapBase<WorldBindingLevelPart.PrefabArray, UnityEngine.GameObject> {

    protected override IDictionary<string, WorldBindingLevelPart.PrefabArray>
      extract(WorldBindingLevelPart lp) => lp.assetSwapPrefabs;

    protected override UnityEngine.GameObject[]
      extract(WorldBindingLevelPart.PrefabArray arrayStruct) => arrayStruct.array;

    protected override void awake(UnityEngine.GameObject element) {
      var instantiatedObject = UnityEngine.Object.Instantiate(element);
      var t = instantiatedObject.transform;
      // Passing false keeps the instance's local values instead of preserving its world pose;
      // resetLocalAll is then applied to those local values.
      t.SetParent(transform, false);
      t.resetLocalAll();
    }

    protected override string typeName => "PrefabSwap";
  }
}
