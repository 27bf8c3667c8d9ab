// The game's background hills of a level made of blocks: each terrain's path follows the blocks' joints,
// moved by its own offset.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Code.LevelBlocks {
  public class BlockLevelBackgroundTerrains : MonoBehaviour {
    [SerializeField] Ferr2DT_PathTerrain[] _terrains = new Ferr2DT_PathTerrain[0];
    [SerializeField] Vector2[] _offsets = new Vector2[0];

    // points: where the blocks start and end; spawn: where the car starts.
    public void regenerateBackgrounds(List<Vector3> points, Vector3 spawn, bool fullRebuild) {
      for (var i = 0; i < _terrains.Length; i++) {
        var terrain = _terrains[i];
        if (!terrain) continue;
        var offset = i < _offsets.Length ? _offsets[i] : Vector2.zero;
        var path = terrain.Path;
        path.pathVerts = points
          .Select(p => (Vector2) terrain.transform.InverseTransformPoint(p) + offset)
          .ToList();
        terrain.Build(fullRebuild);
      }
    }
  }
}
