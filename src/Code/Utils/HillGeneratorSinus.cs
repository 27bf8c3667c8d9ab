/*
 * Builds a hill curve by summing the enabled layers, each a sine factor times a Perlin factor
 * times totalMult.
 */
using System;
using UnityEngine;

namespace Assets.Code.Utils {
  public class HillGeneratorSinus : HillGeneratorBase {
    [Serializable]
    public struct SinusData {
      public float sinScale, sinMult, perlinScale, perlinY, perlinMult, totalMult;
      public bool enabled;
    }

    public SinusData[] vars;

    public override double hillFunction(double x) {
      var result = 0.0;
      for (var c = 0; c < vars.Length; c++) {
        if (!vars[c].enabled) continue;
        // Both factors are centred on 1: the sine term gives 1 ± sinMult, and Perlin noise minus
        // 0.5 gives 1 ± perlinMult/2.
        result += (Math.Sin(x * vars[c].sinScale) * vars[c].sinMult + 1) 
                  * ((Mathf.PerlinNoise((float)x*vars[c].perlinScale, vars[c].perlinY)-0.5f) * vars[c].perlinMult + 1)
                        * vars[c].totalMult;
      }

      // Left of zero the height rises by 20 per unit, so x = -2 adds 40, forming a wall.
      if (x < 0) result += -x * 20;

      return result;
    }
  }
}
