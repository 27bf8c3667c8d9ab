/*
 * Picks a terrain material from the active level part's pool and applies it to the attached path
 * terrain. SwapBase.Awake does the lookup and the random choice, then calls these overrides.
 */
using Assets.Code;
using UnityEngine;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Extensions;
using JetBrains.Annotations;
using static Assets.Code.WorldBindingLevelPart;

namespace Code.AssetSwappers {
  [RequireComponent(typeof(Ferr2DT_PathTerrain))]
  public class FerrMatSwap :
    SwapBase<Ferr2DMatArray, Ferr2DT_TerrainMaterial> {
    protected override IDictionary<string, Ferr2DMatArray> extract(WorldBindingLevelPart lp) => lp.assetSwapFerrMat;
    protected override Ferr2DT_TerrainMaterial[] extract(Ferr2DMatArray arrayStruct) => arrayStruct.array;

    protected override void awake(Ferr2DT_TerrainMaterial element) {
      // Runs once, from SwapBase.Awake, with the chosen material; RequireComponent ensures a path
      // terrain is present on this object.
      GetComponent<Ferr2DT_PathTerrain>().ForceMaterial(element);
    }

    protected override string typeName => "FerrMatSwap";
  }
}
