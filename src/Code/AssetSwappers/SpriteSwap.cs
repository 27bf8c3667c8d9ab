/*
 * Replaces this object's sprite with one picked at random from the level part's sprite pool named
 * by the serialized type key. SwapBase.Awake finds the pool and passes the chosen sprite to awake
 * here.
 */
using Assets.Code;
using UnityEngine;
using System.Collections.Generic;
using static Assets.Code.WorldBindingLevelPart;

namespace Code.AssetSwappers {
  [RequireComponent(typeof(SpriteRenderer))]
  public class SpriteSwap :
    SwapBase<SpriteArray, Sprite> {
    protected override IDictionary<string, SpriteArray> extract(WorldBindingLevelPart lp) => lp.assetSwapSprites;
    protected override Sprite[] extract(SpriteArray arrayStruct) => arrayStruct.array;

    protected override void awake(Sprite element) {
      GetComponent<SpriteRenderer>().sprite 	= element;
    }

    protected override string typeName => "SpriteSwap";
  }
}
