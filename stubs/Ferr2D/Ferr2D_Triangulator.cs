// Stand-in for the Ferr2D terrain plug-in (global namespace): triangulation of a closed outline through LibTessDotNet.
using System.Collections.Generic;
using System.Linq;
using LibTessDotNet;
using UnityEngine;

public static class Ferr2D_Triangulator {
  // Replaces aPoints with the vertices the triangle indices point at.
  public static List<int> GetIndicesLibTess(ref List<Vector2> aPoints, bool aTreatAsPath, bool aInvert) {
    var tess = new Tess();
    tess.AddContour(aPoints.Select(p => new ContourVertex { Position = new Vec3 { X = p.x, Y = p.y } }).ToArray());
    tess.Tessellate(WindingRule.EvenOdd, ElementType.Polygons, 3);
    aPoints = tess.Vertices.Select(v => new Vector2(v.Position.X, v.Position.Y)).ToList();
    var result = tess.Elements.ToList();
    if (aInvert) for (var i = 0; i < result.Count; i += 3) (result[i], result[i + 2]) = (result[i + 2], result[i]);
    return result;
  }
}
