// The game's rope mesh: a strip of the given width along a smooth curve through the rope's points,
// rebuilt on each update as the points move.
using UnityEngine;

namespace Assets.Code.Utils {
  /// <summary>
  /// Owns the mesh it creates and hands it to the filter as sharedMesh. Callers run update whenever
  /// the point transforms move, and the same mesh is refilled each time.
  /// </summary>
  public class RopeMeshGenerator {
    readonly int subSegments;
    readonly float width;
    readonly Transform[] points;
    readonly MeshFilter meshFilter;
    readonly Mesh mesh = new Mesh();

    public RopeMeshGenerator(int subSegments, float width, Transform[] points, MeshFilter meshFilter) {
      // Keeps at least one sub-segment per span, so the count below is never smaller than the
      // number of points and the division by subSegments is always valid.
      this.subSegments = Mathf.Max(1, subSegments);
      this.width = width;
      this.points = points;
      this.meshFilter = meshFilter;
      meshFilter.sharedMesh = mesh;
      update();
    }

    /// <summary>
    /// Converts point i into the filter's local space. An index past either end is clamped, so the
    /// first and last points stand in for the missing outer Catmull-Rom neighbours.
    /// </summary>
    Vector3 local(int i) => meshFilter.transform.InverseTransformPoint(points[Mathf.Clamp(i, 0, points.Length - 1)].position);

    /// <summary>
    /// This is uniform Catmull-Rom. At t=0 it gives p1 and at t=1 it gives p2, so the curve passes
    /// through every point.
    /// </summary>
    static Vector3 catmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t) =>
      0.5f * (2 * p1 + (p2 - p0) * t + (2 * p0 - 5 * p1 + 4 * p2 - p3) * t * t + (3 * p1 - p0 - 3 * p2 + p3) * t * t * t);

    public void update() {
      // With fewer than two points the mesh is left as it was, which stays empty if no update has
      // filled it yet.
      if (points.Length < 2) return;
      // For example, 4 points and 5 sub-segments give 3*5+1=16 centre points. The extra one is the
      // last point, set after the loop because k/subSegments never reaches 1.
      var count = (points.Length - 1) * subSegments + 1;
      var centre = new Vector3[count];
      for (var s = 0; s < points.Length - 1; s++)
        for (var k = 0; k < subSegments; k++)
          centre[s * subSegments + k] = catmullRom(local(s - 1), local(s), local(s + 1), local(s + 2), (float) k / subSegments);
      centre[count - 1] = local(points.Length - 1);

      var vertices = new Vector3[count * 2];
      var uv = new Vector2[count * 2];
      var triangles = new int[(count - 1) * 6];
      for (var i = 0; i < count; i++) {
        // The tangent comes from the neighbours on each side, or one side at the ends. Its
        // perpendicular in the XY plane sets the two edges, so the strip lies flat and faces z.
        var dir = (centre[Mathf.Min(i + 1, count - 1)] - centre[Mathf.Max(i - 1, 0)]).normalized;
        var side = new Vector3(-dir.y, dir.x, 0) * (width / 2);
        vertices[i * 2] = centre[i] + side;
        vertices[i * 2 + 1] = centre[i] - side;
        // v runs from 0 to 1 along the rope, while u is 0 on one edge and 1 on the other.
        var v = (float) i / (count - 1);
        uv[i * 2] = new Vector2(0, v);
        uv[i * 2 + 1] = new Vector2(1, v);
        if (i == count - 1) continue;
        // Each step adds two triangles joining this vertex pair to the next pair, so the last pair
        // adds none.
        var t = i * 6;
        triangles[t] = i * 2; triangles[t + 1] = i * 2 + 2; triangles[t + 2] = i * 2 + 1;
        triangles[t + 3] = i * 2 + 1; triangles[t + 4] = i * 2 + 2; triangles[t + 5] = i * 2 + 3;
      }
      // Clearing first lets the new vertex array have a different size without the old triangle
      // indices pointing past it.
      mesh.Clear();
      mesh.vertices = vertices;
      mesh.uv = uv;
      mesh.triangles = triangles;
      mesh.RecalculateBounds();
    }
  }
}
