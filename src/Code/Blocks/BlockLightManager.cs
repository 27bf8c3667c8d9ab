/*
 * Each frame, finds the player's car body and recolours the registered block lights that lie
 * within renderDistance of it, using a shared gradient.
 */
using System.Collections.Generic;
using Assets.Code.Screens;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace Assets.Code.Blocks {
  class BlockLightManager : MonoBehaviour, IMB_Update {
    [SerializeField] Gradient colorGradient = new Gradient();
    public float lightDistance;

    [SerializeField] float renderDistance;

    [HideInInspector] public static readonly HashSet<BlockLight> blockLights =
      new HashSet<BlockLight>();

    /// <summary>
    /// Static, so every manager shares one cached player transform.
    /// </summary>
    [HideInInspector] static Option<Transform> playerTransformOpt = Option<Transform>.None;

    public void Update() {
      // Looks the transform up again when it is missing or its Unity object has been destroyed,
      // since a destroyed object converts to false.
      if (playerTransformOpt.isNone || !playerTransformOpt.__unsafeGetValue) {
        playerTransformOpt =  PlayScreen.carInstance.map(
          car => car.body.transform
        );
      }

      if (playerTransformOpt.isNone || !playerTransformOpt.__unsafeGetValue) return;

      var playerTransform = playerTransformOpt.__unsafeGetValue;
      // Comparing squared distances avoids a square root. A renderDistance of 10 gives 100.
      var renderDistanceSquared = renderDistance * renderDistance;
      var playerPos = playerTransform.position;

      foreach (var light in blockLights) {
        var shouldBeRendered = (
                                 (light.transform.position - playerPos).sqrMagnitude <=
                                 renderDistanceSquared
                               );

        // Lights out of range are skipped and keep whatever colour they last received.
        if (shouldBeRendered) {
          light.colorBlockSprites(playerPos, colorGradient, lightDistance);
        }
      }
    }
  }
}
