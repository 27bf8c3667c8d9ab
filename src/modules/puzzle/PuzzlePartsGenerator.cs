/*
 * Builds jigsaw piece meshes for a column-by-row grid. The constructor assigns every shared edge
 * one polyline: a straight line on the puzzle border, otherwise a randomly chosen and randomly
 * mirrored template. Each piece outline joins its four edges. Neighbouring pieces read the same
 * array cell, so their edges interlock. The outline becomes a textured mesh, an inset mesh offset
 * with Clipper, or a contour band. UVs map each cell to its part of the texture.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.vendor.ClipperLib;
using UnityEngine;

namespace Assets.modules.puzzle {
  public class PuzzlePartsGenerator {
    readonly int columnCount, rowCount;
    public const int PUZZLE_PART_WIDTH = 100;
    public const int HALF_PUZZLE_PART_WIDTH = PUZZLE_PART_WIDTH / 2;
    
    static readonly ImmutableList<Vector2> line = ImmutableList.Create(
      new Vector2(0, 0),
      new Vector2(PUZZLE_PART_WIDTH, 0)
    );

    /// <summary>
    /// horizontalPolylines[a, b] is the lower edge of cell (a, b); verticalPolylines[a, b] is its
    /// left edge. Each array has one extra row or column for the far border.
    /// </summary>
    readonly Tpl<ImmutableList<Vector2>, PolylineOrientation>[,] horizontalPolylines;
    readonly Tpl<ImmutableList<Vector2>, PolylineOrientation>[,] verticalPolylines;
    readonly float xw, yw;
    readonly float vertScale;

    /// <summary>
    /// B mirrors the edge across its baseline, flipping which side the tab bulges toward.
    /// </summary>
    enum PolylineOrientation : byte { A, B }

    /// <summary>
    /// Border cells picked by coordinatePredicate get the straight line; every other cell takes the
    /// next random draw. Because rng is passed by ref, the fill order fixes which template each
    /// edge gets for a given seed.
    /// </summary>
    static void arrangePolylinesForPartConstruction(Tpl<ImmutableList<Vector2>, PolylineOrientation>[,] polylines,
      int columnCount, int rowCount, Fn<int, int, bool> coordinatePredicate, PuzzlePolylinesBinding polylinesBinding,
      ref Rng rng
    ) {
      for (var a = 0; a < columnCount; a++) {
        for (var b = 0; b < rowCount; b++) {
          polylines[a, b] = coordinatePredicate(a, b)
            ? F.t(line, PolylineOrientation.A)
            : orientateRngPolyline(polylinesBinding, ref rng);
        }
      }
    }
    
    public PuzzlePartsGenerator(
      Rng rng, int columnCount, int rowCount, float puzzleWorldHeight, PuzzlePolylinesBinding polylinesBinding
    ) {
      this.columnCount = columnCount;
      this.rowCount = rowCount;
      // Both axes use this scale; for example, a world height of 5 with 5 rows gives 0.01, so a
      // 100-unit piece is 1 world unit tall.
      vertScale = puzzleWorldHeight / (rowCount * PUZZLE_PART_WIDTH);
      horizontalPolylines = new Tpl<ImmutableList<Vector2>, PolylineOrientation>[columnCount, rowCount + 1];
      verticalPolylines = new Tpl<ImmutableList<Vector2>, PolylineOrientation>[columnCount + 1, rowCount];

      // Only the first and last horizontal rows are straight; verticals do the same with the first
      // and last columns.
      arrangePolylinesForPartConstruction(horizontalPolylines, columnCount, rowCount+1, (x, y) => y == 0 || y == rowCount, polylinesBinding, ref rng);
      arrangePolylinesForPartConstruction(verticalPolylines, columnCount+1, rowCount, (x, y) => x == 0 || x == columnCount, polylinesBinding, ref rng);

      xw = 1f / columnCount;
      yw = 1f / rowCount;
    }

    static Tpl<ImmutableList<Vector2>, PolylineOrientation> orientateRngPolyline(
      PuzzlePolylinesBinding polylines, ref Rng rng
    ) =>
      F.t(polylines.polylines.random(ref rng).pathVerts.ToImmutableList(),
        rng.nextBool(ref rng) ? PolylineOrientation.A : PolylineOrientation.B
      );

    /// <summary>
    /// Returns None outside the grid. Otherwise it traces the cell clockwise from (0,0): the left
    /// edge up, the top edge right, the right edge down and the bottom edge back to (0,0). Each
    /// edge is transformed from its stored 0→100 baseline form into this cell's frame.
    /// </summary>
    Option<System.Collections.Generic.List<Vector2>> getPolyline(int a, int b) {
      if (a < 0 || a > columnCount - 1 || b < 0
        || b > rowCount - 1) return Option<System.Collections.Generic.List<Vector2>>.None;
      else {
        // mirrorFlip followed by a half turn gives the original points in reverse order, so this
        // edge matches the top of the cell below. The edge runs from (100,0) to (0,0).
        var bottom =
          getPolyline(horizontalPolylines[a, b])
            .mirrorFlip()
            .rotateLeftX2()
            .Select(v2 => new Vector2(v2.x + PUZZLE_PART_WIDTH, v2.y))
            .ToList();
        var right =
          getPolyline(verticalPolylines[a + 1, b])
            .rotateLeftX3()
            .Select(v2 => new Vector2(v2.x + PUZZLE_PART_WIDTH, v2.y + PUZZLE_PART_WIDTH))
            .ToList();
        var top =
          getPolyline(horizontalPolylines[a, b + 1])
            .Select(v2 => new Vector2(v2.x, v2.y + PUZZLE_PART_WIDTH))
            .ToList();
        var left =
          getPolyline(verticalPolylines[a, b])
            .mirrorFlip()
            .rotateLeft()
            .ToList();
        var polyline = new System.Collections.Generic.List<Vector2>();
        // Each edge's first point equals the previous edge's last point, so it is skipped. The
        // closing (0,0) comes from the end of the bottom edge.
        polyline.AddRange(left.Skip(1));
        polyline.AddRange(top.Skip(1));
        polyline.AddRange(right.Skip(1));
        polyline.AddRange(bottom.Skip(1));
        return polyline.some();
      }
    }

    Option<Mesh> genPart(int a, int b, bool centerPart) {
      var polylineOption = getPolyline(a, b);
      if (polylineOption.isNone) return Option<Mesh>.None;

      var polyline = polylineOption.__unsafeGetValue;
      var mesh = new Mesh();
      var indices = Ferr2D_Triangulator.GetIndicesLibTess(ref polyline, false, false);

      var xs = a / (float) columnCount;
      var ys = b / (float) rowCount;
      // UVs use the uncentred coordinates; for example, with 4 columns, a = 1 and x = 50, u = 0.25
      // + 0.25 * 0.5 = 0.375.
      var uvs = polyline.Select(v2 => new Vector2(xs + xw * v2.x / PUZZLE_PART_WIDTH, ys + yw * v2.y / PUZZLE_PART_WIDTH)).ToArray();

      // Moves the origin to the piece centre, (50, 50) in polyline units, without changing the
      // UVs.
      if (centerPart) polyline = polyline.Select(v2 => v2 - Vector2.one * HALF_PUZZLE_PART_WIDTH).ToList();
      mesh.SetVertices(polyline.Select(v2 => (Vector3) v2 * vertScale).ToList());
      mesh.triangles = indices.ToArray();
      mesh.uv = uvs;
      return mesh.some();
    }
    
    public Option<Mesh> getPart(int a, int b, bool centerPart = false) => genPart(a, b, centerPart);

    public Option<Mesh> getPartInset(int a, int b) {
      var polylineOption = getPolyline(a, b);
      if (polylineOption.isNone) return Option<Mesh>.None;
      var polyline = polylineOption.get;

      var offset = new ClipperOffset();
      offset.AddPath(polyline.vectorListToPath(), JoinType.jtSquare, EndType.etClosedPolygon);
      var solution = new System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>>();
      // A delta of -9000 Clipper units shrinks the outline by 0.9 polyline units, given the 10000
      // scale.
      offset.Execute(ref solution, -9000.00);

      var mesh = new Mesh();
      var aPoints = new System.Collections.Generic.List<Vector2>();
      // The 10000 here undoes the ClipperConverter scale, so aPoints come back in polyline units.
      var indices = PuzzlePartExts.triangulate(solution, aPoints, 10000);

      var xs = a / (float) columnCount;
      var ys = b / (float) rowCount;
      // UVs come from the inset vertices, so the inset mesh shows the same texture region as the
      // full piece.
      var uvs = aPoints.Select(v2 => new Vector2(xs + xw * v2.x / PUZZLE_PART_WIDTH, ys + yw * v2.y / PUZZLE_PART_WIDTH)).ToArray();

      mesh.SetVertices(aPoints.Select(v2 => (Vector3) v2 * vertScale).ToList());
      mesh.triangles = indices.ToArray();
      mesh.uv = uvs;
      return mesh.some();
    }

    public Option<Mesh> getPartContour(int a, int b, Percentage contourSize) {
      var polylineOption = getPolyline(a, b);
      if (polylineOption.isNone) return Option<Mesh>.None;
      var polyline = polylineOption.get;

      var offset = new ClipperOffset();
      // Offsetting the outline as a closed line yields a band on both sides of the edge rather
      // than a filled shape.
      offset.AddPath(polyline.vectorListToPath(), JoinType.jtSquare, EndType.etClosedLine);
      var solution = new System.Collections.Generic.List<System.Collections.Generic.List<IntPoint>>();
      // For example, contourSize.value 0.1 gives 0.1 * 50 * 10000 = 50000 Clipper units, which is
      // 5 polyline units on each side.
      offset.Execute(ref solution, contourSize.value * HALF_PUZZLE_PART_WIDTH * 10000d);

      var mesh = new Mesh();
      var aPoints = new System.Collections.Generic.List<Vector2>();
      var indices = PuzzlePartExts.triangulate(solution, aPoints, 10000);

      mesh.SetVertices(aPoints.Select(v2 => (Vector3) v2 * vertScale).ToList());
      mesh.triangles = indices.ToArray();

      return mesh.some();
    }

    /// <summary>
    /// Smooths the stored template into a curve, then mirrors it when the orientation is B.
    /// </summary>
    static System.Collections.Generic.IEnumerable<Vector2> getPolyline(
      Tpl<ImmutableList<Vector2>, PolylineOrientation> part
    ) {
      var verts =
        part._1
          .roundPoly();
      return part._2 == PolylineOrientation.B ? verts.mirrorHorizontal() : verts;
    }
  }
}
