/*
 * Builds a water mesh at Start: it samples a top edge between startPoint and endPoint, drops each
 * sample to the top of Water-layer colliders, and prunes nearly straight runs. It then sweeps each
 * kept point toward the matching spot on the startPoint2 to endPoint2 line in rows shaped by
 * curveZ. An optional flat quad spans startPoint2, startPoint3, endPoint2 and endPoint3.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.Utils {
  [RequireComponent(typeof(MeshFilter))]
  public class WaterMeshGenerator : MonoBehaviour {
    [FormerlySerializedAs("interval")]
    public float intervalX = 1;
    public float intervalZ = 1;
    public float raycastOffset = 20;
    public float raycastLength = 50;
    public float lowerTerrain = 10;
    public Vector2 textureScale = Vector2.one;
    public AnimationCurve curveZ = AnimationCurve.EaseInOut(0, 0, 1, 1);
    public float angleThreshold = 5;

    public Transform startPoint;
    public Transform endPoint;
    public Transform startPoint2;
    public Transform endPoint2;
    public Transform startPoint3;
    public Transform endPoint3;

    float transformY;

    /// <summary>
    /// Turning off queriesStartInColliders around generation makes each linecast in getY skip the
    /// collider it begins inside, so it reaches the next entry; the setting is restored afterwards.
    /// </summary>
    void Start() {
      Physics2D.queriesStartInColliders = false;
      generate();
      Physics2D.queriesStartInColliders = true;
    }

    void generate() {
      var mf = GetComponent<MeshFilter>();
      transformY = transform.position.y;
      var start = startPoint.localPosition;
      var end = endPoint.localPosition;
      var start2 = startPoint2.localPosition;
      var end2 = endPoint2.localPosition;
      var dir = start - end;
      var dir2 = start - start2;
      var width = dir.magnitude;
      var width2 = dir2.magnitude;
      // A 10-unit top edge with intervalX 1 gives 12 segments, so 13 samples; widthStep2 rows give
      // widthStep2 + 1 vertices per column.
      var widthStep = Mathf.CeilToInt((end - start).magnitude / intervalX) + 2;
      var widthStep2 = Mathf.CeilToInt((start - start2).magnitude / intervalZ) + 1;

      // Upper surface points
      var topPts = new List<Vector3>();

      // Parameters along x for the points in `top`. 0 corresponds to `start` and 1 to `end`.
      // E.g. 0.4 means pt is a 0.4 of the way from start to end.
      var topXs = new List<float>();

      for (var j = 0; j <= widthStep; j++) {
        var x = j / (float)widthStep;
        var point = Vector3.Lerp(start, end, x);
        var y = getY(point) - lowerTerrain;
        point.y = y;
        // While a new sample bends the path less than angleThreshold degrees from the last
        // segment, the last point is dropped, so a flat edge keeps only its ends; topXs is trimmed
        // in step to keep each bottom point and UV matched.
        while (topPts.Count >= 2) {
          var last = topPts[topPts.Count - 1];
          var prev = topPts[topPts.Count - 2];
          var angle = Vector3.Angle(last - prev, point - last);
          if (angle < angleThreshold) {
            topPts.RemoveAt(topPts.Count - 1);
            topXs.RemoveAt(topXs.Count - 1);
          } else break;
        }
        topPts.Add(point);
        topXs.Add(x);
      }

      var points = new List<Vector3>();
      var uvs = new List<Vector2>();
      var triangles = new List<int>();

      for (var j = 0; j < topPts.Count; j++) {
        var x = topXs[j];
        var topPt = topPts[j];
        var bot = Vector3.Lerp(start2, end2, x);

        // Make lines from `top`.
        for (var i = 0; i <= widthStep2; i++) {
          var z = (float)i / widthStep2;
          // Interpolate
          var y = Mathf.Lerp(
            topPt.y, bot.y, curveZ.Evaluate(z)
          );

          var pt = Vector3.Lerp(topPt, bot, z);
          pt.y = y;
          points.Add(pt);

          // UVs scale with world lengths, so the texture tiles by distance rather than stretching
          // with mesh size.
          uvs.Add(new Vector2(width * textureScale.x * x, width2 * textureScale.y * z));

          if (j != 0 && i != 0) {
            // With widthStep2 + 1 vertices per column, points.Count - widthStep2 - 3 is the
            // previous column's vertex at row i - 1 and points.Count - 2 is this column's; e.g.
            // widthStep2 2 at j 1, i 1 gives 0 and 3.
            makeQuad(triangles, points.Count - widthStep2 - 3, points.Count - 2);
          }
        }
      }

      if (startPoint3 != null) {
        var start3 = startPoint3.localPosition;
        var end3 = endPoint3.localPosition;
        var newWidth = (start2 - start3).magnitude;
        points.Add(start2);
        points.Add(start3);
        points.Add(end2);
        points.Add(end3);

        uvs.Add(new Vector2(0, 0));
        uvs.Add(new Vector2(0, newWidth * textureScale.y));
        uvs.Add(new Vector2(width * textureScale.x, 0));
        uvs.Add(new Vector2(width * textureScale.x, newWidth * textureScale.y));

        makeQuad(triangles, points.Count - 4);
      }

      var mesh = new Mesh();
      mesh.vertices = points.ToArray();
      mesh.triangles = triangles.ToArray();
      mesh.uv = uvs.ToArray();

      mf.mesh = mesh;
    }

    void makeQuad(List<int> triangles, int startIndex) {
      triangles.Add(startIndex);
      triangles.Add(startIndex + 1);
      triangles.Add(startIndex + 2);

      triangles.Add(startIndex + 1);
      triangles.Add(startIndex + 3);
      triangles.Add(startIndex + 2);
    }

    /// <summary>
    /// With a the previous column's start and b the current one's, triangles (a, a+1, b) and (a+1,
    /// b+1, b) cover the cell between the two rows.
    /// </summary>
    void makeQuad(List<int> triangles, int startIndex1, int startIndex2) {
      triangles.Add(startIndex1);
      triangles.Add(startIndex1 + 1);
      triangles.Add(startIndex2);

      triangles.Add(startIndex1 + 1);
      triangles.Add(startIndex2 + 1);
      triangles.Add(startIndex2);
    }

    float getY(Vector3 point) {
      var start = (Vector2)(point + Vector3.up * raycastOffset);
      var target = start - Vector2.up * raycastLength;
      var dir = (target - start).normalized / 100;
      var map = unity_setting_handles.Layers.Water.mask;

      var y = point.y;

      // Walks down the ray in linecast hops, stepping 0.01 past each hit; a hit counts as a
      // surface only if the point just above is outside water, so y ends at the lowest such top,
      // or the input y if there is none.
      while (true) {
        if ((target - start).sqrMagnitude < 0.001f)
          break;

        var hit = Physics2D.Linecast(start + dir, target, map);
        if (hit.collider == null)
          break;

        start = hit.point;
        if (Physics2D.OverlapPoint(start - dir, map) == null)
          y = start.y;
      }

      // The result is relative to this transform's world y.
      return y - transformY;
    }

    void drawX(Vector2 point, float size, Color color, float duration) {
      Debug.DrawLine(new Vector3(point.x - size, point.y - size), new Vector3(point.x + size, point.y + size), color, duration);
      Debug.DrawLine(new Vector3(point.x + size, point.y - size), new Vector3(point.x - size, point.y + size), color, duration);
    }
  }
}
