/*
 * Geometry helpers for piece outlines: quarter-turn rotations and mirrors of 2D polylines, plus
 * LibTess triangulation of Clipper contours into index lists and vertices.
 */
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.vendor.ClipperLib;
using LibTessDotNet;
using UnityEngine;

namespace Assets.modules.puzzle {
  public static class PuzzlePartExts {
    /// <summary>
    /// Rotates each point 90° counter-clockwise about the origin: (x, y) becomes (-y, x).
    /// </summary>
    public static IEnumerable<Vector2> rotateLeft(this IEnumerable<Vector2> polyline)
      => polyline.Select(v2 => new Vector2(-v2.y, v2.x));
    public static IEnumerable<Vector2> rotateLeftX2(this IEnumerable<Vector2> polyline)
      => polyline.Select(v2 => new Vector2(-v2.x, -v2.y));
    public static IEnumerable<Vector2> rotateLeftX3(this IEnumerable<Vector2> polyline)
      => polyline.Select(v2 => new Vector2(v2.y, -v2.x));
    public static IEnumerable<Vector2> mirrorHorizontal(this IEnumerable<Vector2> polyline) => polyline.Select(v2 => new Vector2(v2.x, -v2.y));
    /// <summary>
    /// Mirrors across x = 50 and y = 0, then reverses the order, so an edge from (0,0) to (100,0)
    /// still starts at (0,0) and ends at (100,0).
    /// </summary>
    public static IEnumerable<Vector2> mirrorFlip(this IEnumerable<Vector2> polyline) => polyline.Select(v2 => new Vector2(100 - v2.x, -v2.y)).Reverse();

    /// <summary>
    /// Fills aPoints with the tessellator's vertices, divided back by scale, and returns triangle
    /// indices into aPoints, three per triangle.
    /// </summary>
    public static List<int> triangulate(List<List<IntPoint>> intPoints, List<Vector2> aPoints, float scale) {
      var tess = new Tess();
      foreach (var polyline in intPoints) {
        var contour = new ContourVertex[polyline.Count];
        for (var i = 0; i < polyline.Count; i++) {
          contour[i] = new ContourVertex { Position = new Vec3 { X = polyline[i].X / scale, Y = polyline[i].Y / scale, Z = 0 } };
        }
        tess.AddContour(contour, ContourOrientation.CounterClockwise);
      }
      // Under the even-odd rule, nested contours, such as the inner ring of an offset outline,
      // become holes.
      tess.Tessellate(WindingRule.EvenOdd, ElementType.Polygons, 3);
      var faces = new List<int>();
      for (var i = 0; i < tess.ElementCount * 3; i++) faces.Add(tess.Elements[i]);
      aPoints.Clear();
      for (var i = 0; i < tess.VertexCount; i++)
        aPoints.Add(new Vector2(tess.Vertices[i].Position.X, tess.Vertices[i].Position.Y));
      return faces;
    }
  }
}
