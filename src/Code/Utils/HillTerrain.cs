/*
 * Builds endless terrain from two Ferr2D pieces, each size units wide, which leapfrog each other
 * as the camera moves. lastGenerated is the right edge of the front piece, and terrain1 is always
 * the rear piece after a swap.
 */
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;

namespace Assets.Code.Utils {
  public class HillTerrain : MonoBehaviour {
    public HillGeneratorBase generator;
    public Ferr2DT_PathTerrain terrain1;
    public Ferr2DT_PathTerrain terrain2;
    public float size=100, spacing=10;

    private float lastGenerated;

    public void Start() {
      generateTerrain(terrain1, 0);
      generateTerrain(terrain2, size);
      // With size 100, terrain1 covers 0 to 100, terrain2 covers 100 to 200, and the right edge is
      // 200.
      lastGenerated = size*2;
    }

    private void generateTerrain(Ferr2DT_PathTerrain terrain, float offset) {
      using (new ProfiledScope("generateSegment")) {
        // Points are written straight into the terrain's own path vertex list before building.
        generator.generateSegment(terrain.Path.pathVerts, offset, offset + size, spacing);
      }
      using (new ProfiledScope("terrain.Build")) {
        terrain.Build();
      }
    }

    public void FixedUpdate () {
      var camera= Camera.main;
      if (camera == null) return;
      var x = camera.transform.position.x;
      // Moving forward, e.g. past 150 with size 100, the rear piece is rebuilt at 200 to 300 and
      // then swapped to the front.
      if (x > lastGenerated - size / 2) {
        generateTerrain(terrain1, lastGenerated);
        lastGenerated += size;
        swapTerrans();
      }
      else if (x < lastGenerated - size * (5f / 3)) {
        lastGenerated -= size;
        generateTerrain(terrain2, lastGenerated - size*2);
        swapTerrans();
      }
    }

    private void swapTerrans() {
      var terTmp = terrain1;
      terrain1 = terrain2;
      terrain2 = terTmp;
    }
  }
}
