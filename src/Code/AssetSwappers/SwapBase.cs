/*
 * Shared Awake flow for the asset swappers: read the current level's world-binding level part,
 * look up the serialized type key in the dictionary a subclass extracts, pick a random element
 * from that entry's array, and hand it to the subclass's awake. A missing level part, an unknown
 * key or an empty array each log an error and stop without swapping.
 */
using Assets.Code;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using static com.beltelor.LORVARELLib.Logger.Log;
using AdvancedInspector;
using JetBrains.Annotations;
using UnityEngine;
using System.Collections.Generic;

namespace Code.AssetSwappers {
  public abstract class SwapBase<A, B> : MonoBehaviour, IMB_Awake {
    public string getType => type;

    [SerializeField] string type;

    protected abstract IDictionary<string, A> extract(WorldBindingLevelPart lp);
    protected abstract B[] extract(A arrayStruct);
    protected abstract void awake(B element);
    protected abstract string typeName { get; }

    [Inspect, ReadOnly, UsedImplicitly]
    private string actualType => type;

    public void Awake() {
      var mlp = Level.instance.worldBindingLp;
      if (!mlp) {
        d.error($"[{typeName}] Level Part not found");
        return;
      }

      // The key is the raw serialized string, so a typo only shows up at runtime as the error
      // below.
      var maybeType = extract(mlp).get(type);
      if (maybeType.isNone) {
        d.error($"[{typeName}] Type \"{type}\" does not exist in current Level Part");
        return;
      }

      var array = extract(maybeType.get);
      var maybeTypeToSpawn = array.random();
      if (maybeTypeToSpawn.isNone) {
        d.error($"[{typeName}] Type \"{type}\" is empty");
        return;
      }
      awake(maybeTypeToSpawn.get);
    }
  }
}
