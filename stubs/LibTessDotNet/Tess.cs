// Stand-in for LibTessDotNet: triangulates contours (outlines and, by the even-odd rule, holes) by ear clipping.
using System;
using System.Collections.Generic;
using System.Linq;

namespace LibTessDotNet {
  public struct Vec3 { public float X, Y, Z; }
  public struct ContourVertex { public Vec3 Position; public object Data; }
  public enum WindingRule { EvenOdd, NonZero, Positive, Negative, AbsGeqTwo }
  public enum ElementType { Polygons, ConnectedPolygons, BoundaryContours }
  public enum ContourOrientation { Original, Clockwise, CounterClockwise }

  public class Tess {
    readonly List<ContourVertex> vertices = new List<ContourVertex>();
    readonly List<List<int>> contours = new List<List<int>>();
    public ContourVertex[] Vertices { get; private set; } = new ContourVertex[0];
    public int VertexCount => Vertices.Length;
    public int[] Elements { get; private set; } = new int[0];
    public int ElementCount { get; private set; }

    /// <summary>
    /// The forceOrientation argument is ignored in this stub, unlike LibTessDotNet, which turns the
    /// contour to the requested winding. Here each contour keeps its given order until it is
    /// triangulated.
    /// </summary>
    public void AddContour(ContourVertex[] vertices, ContourOrientation forceOrientation = ContourOrientation.Original) {
      var c = new List<int>();
      foreach (var v in vertices) {
        if (c.Count > 0 && same(this.vertices[c[c.Count - 1]], v)) continue;
        c.Add(this.vertices.Count);
        this.vertices.Add(v);
      }
      if (c.Count > 1 && same(this.vertices[c[0]], this.vertices[c[c.Count - 1]])) c.RemoveAt(c.Count - 1);
      if (c.Count >= 3) contours.Add(c);
    }

    static bool same(ContourVertex a, ContourVertex b) => a.Position.X == b.Position.X && a.Position.Y == b.Position.Y;

    // Only triangles are made (polySize 3); a contour inside an odd number of others is a hole of the nearest one around it.
    public void Tessellate(WindingRule windingRule = WindingRule.EvenOdd, ElementType elementType = ElementType.Polygons, int polySize = 3) {
      // This stub ignores windingRule, elementType and polySize: it always applies the even-odd
      // rule and gives triangles. LibTessDotNet honours the chosen rule and can give larger
      // polygons or boundary contours.
      Vertices = vertices.ToArray();
      var depth = contours.Select(c => contours.Count(o => o != c && inside(o, Vertices[c[0]].Position))).ToList();
      var tris = new List<int>();
      for (var i = 0; i < contours.Count; i++) {
        if (depth[i] % 2 == 1) continue;
        var poly = oriented(contours[i], true);
        var holes = Enumerable.Range(0, contours.Count)
          .Where(h => depth[h] == depth[i] + 1 && inside(contours[i], Vertices[contours[h][0]].Position))
          .Select(h => oriented(contours[h], false)).OrderByDescending(h => h.Max(v => Vertices[v].Position.X)).ToList();
        foreach (var h in holes) poly = bridge(poly, h, holes);
        // Crossing edges are never split here, unlike LibTessDotNet, which adds vertices where
        // contours intersect. Self-intersecting or overlapping input can therefore triangulate
        // differently.
        clip(poly, tris);
      }
      Elements = tris.ToArray();
      ElementCount = tris.Count / 3;
    }

    double area(List<int> c) {
      double a = 0;
      for (int i = 0, j = c.Count - 1; i < c.Count; j = i++)
        a += (double) Vertices[c[j]].Position.X * Vertices[c[i]].Position.Y - (double) Vertices[c[i]].Position.X * Vertices[c[j]].Position.Y;
      return a / 2;
    }

    List<int> oriented(List<int> c, bool ccw) {
      var r = new List<int>(c);
      if (area(r) > 0 != ccw) r.Reverse();
      return r;
    }

    bool inside(List<int> c, Vec3 p) {
      var odd = false;
      for (int i = 0, j = c.Count - 1; i < c.Count; j = i++) {
        Vec3 a = Vertices[c[i]].Position, b = Vertices[c[j]].Position;
        if (a.Y > p.Y != b.Y > p.Y && p.X < (b.X - a.X) * (p.Y - a.Y) / (b.Y - a.Y) + a.X) odd = !odd;
      }
      return odd;
    }

    double cross(int o, int a, int b) {
      Vec3 p = Vertices[o].Position, q = Vertices[a].Position, r = Vertices[b].Position;
      return ((double) q.X - p.X) * ((double) r.Y - p.Y) - ((double) q.Y - p.Y) * ((double) r.X - p.X);
    }

    bool crosses(int a, int b, int c, int d) {
      var s = new[] { a, b, c, d }.Select(i => Vertices[i].Position).ToArray();
      if (s.Distinct().Count() < 4) return false;
      return cross(a, b, c) * cross(a, b, d) < 0 && cross(c, d, a) * cross(c, d, b) < 0;
    }

    // Joins a hole to the polygon by a cut from its rightmost vertex to the nearest polygon vertex it sees.
    List<int> bridge(List<int> poly, List<int> hole, List<List<int>> holes) {
      var m = hole.IndexOf(hole.OrderByDescending(v => Vertices[v].Position.X).First());
      var mv = hole[m];
      var edges = new[] { poly }.Concat(holes).SelectMany(c => c.Select((v, i) => (v, w: c[(i + 1) % c.Count]))).ToList();
      var order = Enumerable.Range(0, poly.Count).OrderBy(i => dist(poly[i], mv)).ToList();
      var k = order.Where(i => !edges.Any(e => crosses(mv, poly[i], e.v, e.w))).DefaultIfEmpty(order[0]).First();
      var r = poly.Take(k + 1).ToList();
      for (var i = 0; i <= hole.Count; i++) r.Add(hole[(m + i) % hole.Count]);
      r.Add(poly[k]);
      r.AddRange(poly.Skip(k + 1));
      return r;
    }

    double dist(int a, int b) {
      double x = Vertices[a].Position.X - Vertices[b].Position.X, y = Vertices[a].Position.Y - Vertices[b].Position.Y;
      return x * x + y * y;
    }

    bool inTriangle(int p, int a, int b, int c) => cross(a, b, p) >= 0 && cross(b, c, p) >= 0 && cross(c, a, p) >= 0;

    void clip(List<int> poly, List<int> tris) {
      var p = new List<int>(poly);
      while (p.Count > 3) {
        int n = p.Count, ear = -1, best = 0;
        for (var i = 0; i < n && ear < 0; i++) {
          int a = p[(i + n - 1) % n], b = p[i], c = p[(i + 1) % n];
          var cr = cross(a, b, c);
          if (cr > cross(p[(best + n - 1) % n], p[best], p[(best + 1) % n])) best = i;
          if (cr <= 0) continue;
          if (!p.Any(v => !same(Vertices[v], Vertices[a]) && !same(Vertices[v], Vertices[b]) && !same(Vertices[v], Vertices[c])
              && inTriangle(v, a, b, c))) ear = i;
        }
        if (ear < 0) ear = best;
        tris.AddRange(new[] { p[(ear + n - 1) % n], p[ear], p[(ear + 1) % n] });
        p.RemoveAt(ear);
      }
      if (p.Count == 3) tris.AddRange(p);
    }
  }
}
