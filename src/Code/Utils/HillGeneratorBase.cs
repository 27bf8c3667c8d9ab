/*
 * Base class for hill curves: subclasses override hillFunction in unscaled units, and
 * generateSegment and hillFunctionScaled turn it into world units through scale.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace Assets.Code.Utils {
  public class HillGeneratorBase : MonoBehaviour {
    private static int MAX_STEPS = 100000;
    public Vector2 scale = Vector2.one;

    public virtual void generateSegment(List<Vector2> points, double startX, double endX, double spacing) {
      points.Clear();
      var realSize = endX - startX;
      // The step count is capped so a huge range or tiny spacing cannot make an unbounded point
      // list.
      var steps = (int)(realSize / spacing);
      if (steps > MAX_STEPS) {
        Log.d.info("generateSegment: too many steps " + steps);
        steps = MAX_STEPS;
      }
      // One extra point is added past each end; e.g. a range of 0 to 100 with spacing 10 gives 10
      // steps and 13 points from -10 to 110.
      for (var c = -1; c <= steps + 1; c++) {
        var x = startX + (realSize / steps) * c;
        points.Add(new Vector2((float)x, (float)hillFunction(x / scale.x) * scale.y));
      }
    }

    public double hillFunctionScaled(double x) { return hillFunction(x / scale.x) * scale.y; }
    public virtual double hillFunction(double x) {
      // The base curve is flat at zero.
      return 0;
    }

   }
}
