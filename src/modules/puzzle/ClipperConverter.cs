/*
 * Converts between Unity vectors and integer Clipper points by multiplying or dividing each
 * coordinate by a fixed scale; for example, x = 1.25 becomes 12500 and comes back as 1.25.
 */
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.vendor.ClipperLib;
using UnityEngine;

namespace Assets.modules.puzzle {
  public static class ClipperConverter {
    public static List<IntPoint> vectorListToPath(this IEnumerable<Vector2> vec)
      => vec.Select(p => new IntPoint(p.x * scale, p.y * scale)).ToList();

    public static List<Vector2> pathToVectorList(this List<IntPoint> path)
      => path.Select(p => new Vector2((float) (p.X / scale), (float) (p.Y / scale))).ToList();

    public const double scale = 10000.0;
  }
}
