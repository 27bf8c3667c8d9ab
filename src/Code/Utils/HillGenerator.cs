/*
 * In the editor, each Update rebuilds the attached Ferr2D terrain path from hillFunction. In play
 * mode, Start places groups of coins along the same curve. Each vars entry adds a sine wave scaled
 * by Perlin noise.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using static com.beltelor.LORVARELLib.Functional.F;

namespace Assets.Code.Utils {
  [ExecuteInEditMode]
  public class HillGenerator : MonoBehaviour {
    public Vector2 scale = Vector2.one;
    public float size=1; // how big is the world along X 
    public float steps=10; // ticks to make over size
    public Vector3[] vars;

    // coin generation
    public GameObject coinPrefab;
    public float coinOffset, coinSpacing, coinInterval;
    public int coinCount;

    public void Update() {
      // The terrain is only rebuilt while editing, not while playing.
      if (Application.isPlaying) return;
      var terrain = GetComponent<Ferr2DT_PathTerrain>();
      var path = terrain.Path;
      var verts = new List<Vector2>();
      for (var c = 0; c < steps; c++) {
        // Samples are taken in unscaled units, e.g. size 1 and steps 10 give x from 0 to 0.9 in
        // steps of 0.1, then scaled by scale.
        var x = (size / steps) * c;
        verts.Add(new Vector2(x * scale.x, (float)hillFunction(x) * scale.y));
      }
      path.pathVerts = verts;
      terrain.Build();
    }

    public void Start() {
      if (!Application.isPlaying) return;
      var x = 0.0f;
      // Here x is in world units and is divided by scale.x before sampling, matching the scaling
      // used for the terrain.
      while (x < size * scale.x) {
        var prevX = x;
        x += coinInterval;
        for(var p=0;p<coinCount;p++) {
          // Each group is an interval gap followed by coinCount coins placed coinSpacing apart,
          // each coinOffset above the surface.
          putCoin(new Vector2(x, (float) hillFunction(x/scale.x) * scale.y + coinOffset));
          x += coinSpacing;
        }
        // This stops the loop when a group does not move x forward, as it would run forever with
        // zero or negative interval and spacing.
        if (x <= prevX) break;
      }
    }

    private void putCoin(Vector2 pos) {
      var res = Instantiate(coinPrefab);
      res.transform.position = pos;
    }

    public double hillFunction(double x) {
      var result = 0.0;
      for (var c = 0; c < vars.Length; c++) {
        // Per entry, x sets the sine frequency, y the Perlin row and z the amplitude.
        result += Math.Sin(x * vars[c].x) * Mathf.PerlinNoise((float) x, vars[c].y) * vars[c].z;
      }

      return result;
    }
  }
}
