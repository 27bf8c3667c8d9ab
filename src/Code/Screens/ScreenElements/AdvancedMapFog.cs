/*
 * Shows only the fog blocks whose inclusive level range contains the world's completed-level
 * count, and sizes the scroll content to match. It re-runs whenever levelsCompleted changes, with
 * the subscription tied to this game object.
 */
using System;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens.ScreenElements {
  class AdvancedMapFog : MonoBehaviour, IWorldBoundedScreenElement {
    [Serializable]
    internal class FogBlockData {
      public GameObject go;
      public int minLevel;
      public int maxLevel;
      public int scrollWidth;
    }

    public FogBlockData[] blockDatas;
    public RectTransform scrollContent;

    public void init(Models.WorldModel world) {
      world.levelsCompleted.subscribe(gameObject, level => {
        foreach (var data in blockDatas) {
          // Both ends are inclusive, so a block with minLevel 3 and maxLevel 5 shows for 3, 4 and
          // 5. If several blocks match, the width comes from the last one in blockDatas.
          var inRange = level >= data.minLevel && level <= data.maxLevel;
          // A block with no game object still counts, so its scrollWidth can apply.
          if (data.go) data.go.SetActive(inRange);
          if (inRange) {
            scrollContent.sizeDelta = new Vector2(data.scrollWidth, scrollContent.sizeDelta.y);
          }
        }
      });
    }
  }
}
