// Stand-in for the Ferr2D terrain plug-in (global namespace): a path of 2D points and its Hermite curve.
using System.Collections.Generic;
using UnityEngine;

public class Ferr2D_Path : MonoBehaviour {
  public List<Vector2> pathVerts = new List<Vector2>();

  // The point at aPercentage between vertex i and i + 1 on a Hermite curve through the points.
  public static Vector2 HermiteGetPt(IList<Vector2> aSegment, int i, float aPercentage, bool aClosed = false, float aTension = 0, float aBias = 0) {
    var n = aSegment.Count;
    Vector2 at(int k) => aClosed ? aSegment[((k % n) + n) % n] : aSegment[Mathf.Clamp(k, 0, n - 1)];
    Vector2 p0 = at(i - 1), p1 = at(i), p2 = at(i + 1), p3 = at(i + 2);
    float t = aPercentage, t2 = t * t, t3 = t2 * t, k1 = (1 + aBias) * (1 - aTension) / 2, k2 = (1 - aBias) * (1 - aTension) / 2;
    var m0 = (p1 - p0) * k1 + (p2 - p1) * k2;
    var m1 = (p2 - p1) * k1 + (p3 - p2) * k2;
    return p1 * (2 * t3 - 3 * t2 + 1) + m0 * (t3 - 2 * t2 + t) + m1 * (t3 - t2) + p2 * (-2 * t3 + 3 * t2);
  }
}
