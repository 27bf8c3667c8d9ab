/*
 * Builds a mesh surface spanning a row of Ferr2D paths, in edit mode too, and frees it when
 * disabled. Each path is sampled at the same fractions of its own length, neighbouring paths are
 * bridged by segmentsZ rows whose height follows curveZ while x and z move linearly, and vertices
 * are stored in this object's local space. The normalized length tables kept from that build let
 * normalizedToGlobal map a surface position back to a world point.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
using com.beltelor.LORVARELLib.Extensions;

namespace Assets.Code.Utils {
  [RequireComponent(typeof(MeshFilter))]
  [ExecuteInEditMode]
  public class WavyMeshGenerator : MonoBehaviour, IMB_OnEnable, IMB_OnDisable {
    public Ferr2D_Path[] lines;
    public float intervalX = 1f;
    public int segmentsZ = 5;
    public Vector2 textureScale = Vector2.one;
    public AnimationCurve curveZ = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    public float angleThreshold = 5f;

    private List<Vector3> nodes;
    private List<Vector2> uvs;
    private List<int> triangles;

    /// <summary>
    /// Per path, the cumulative length at each vertex divided by the path's total, rising from 0 to
    /// just over 1.
    /// </summary>
    private float[][] lengths;

    private bool inited = false;

    private Mesh mesh;

    public void OnEnable() {
      init();
    }

    public void OnDisable() {
      // The mesh is marked HideAndDontSave, so it is not saved with the scene and has to be
      // destroyed here; Destroy is not allowed outside play mode, hence DestroyImmediate.
      if (Application.isPlaying) Object.Destroy(mesh);
      else Object.DestroyImmediate(mesh);
      nodes = null;
      uvs = null;
      triangles = null;
      lengths = null;
      inited = false;
    }

    private void init() {
      if (inited) return;
      inited = true;
      generate();
    }

    private void generate() {
      MeshFilter meshFilter = GetComponent<MeshFilter>();

      // With fewer than two paths no mesh or length table is built, though inited is already true.
      if (lines.Length < 2) {
        return;
      }
      nodes = new List<Vector3>();
      uvs = new List<Vector2>();
      triangles = new List<int>();
      float length = calcLength(lines[0].pathVerts);
      // Column count comes from the first path only, plus 2: a length of 10 with intervalX 1 gives
      // 12 segments, that is 13 columns.
      int xSegments = Mathf.CeilToInt(length / intervalX);
      xSegments += 2;

      lengths = new float[lines.Length][];

      for (int l = 0; l < lines.Length; l++) {
        List<Vector2> verts = lines[l].pathVerts;
        float[] floats = lengths[l] = new float[verts.Count];
        float addedLength = 0;
        floats[0] = 0;
        for (int i = 0; i < verts.Count - 1; i++) {
          float l2 = Vector2.Distance(verts[i], verts[i + 1]);
          addedLength += l2;
          floats[i + 1] = addedLength;
        }
        for (int i = 0; i < verts.Count; i++) {
          // Normalizing lets paths of different lengths be matched by fraction: segment lengths 3
          // and 1 give [0, 0.75, 1].
          floats[i] /= addedLength;
        }
        // The last entry is pushed past 1 so that t = 1 still falls inside the final segment in
        // getPoint.
        floats[verts.Count - 1] = 1.000001f;
      }
      float startZ = lines[0].transform.position.z;
      for (int i = 0; i <= xSegments; i++) {
        float t = (float)i / (float)xSegments;
        for (int l = 0; l < lines.Length - 1; l++) {
          Vector3 globalPointT1 = lines[l].transform.TransformPoint(getPoint(lines[l].pathVerts, lengths[l], t));
          Vector3 globalPointT2 = lines[l + 1].transform.TransformPoint(getPoint(lines[l + 1].pathVerts, lengths[l + 1], t));
          // Each pair after the first skips s = 0, because that row is the previous pair's last
          // row on the shared path; each column therefore holds segmentsZ * (lines.Length - 1) + 1
          // vertices, 11 for three paths and segmentsZ 5.
          for (int s = l == 0 ? 0 : 1; s <= segmentsZ; s++) {
            float tZ = (float)s / segmentsZ;
            float y = Mathf.Lerp(globalPointT1.y, globalPointT2.y, curveZ.Evaluate(tZ));

            Vector3 global = Vector3.Lerp(globalPointT1, globalPointT2, tZ);
            global.y = y;
            Vector3 local = transform.InverseTransformPoint(global);
            nodes.Add(local);
            // u is distance along the first path, v is depth from the first path's z.
            uvs.Add(new Vector2(length * textureScale.x * t, (global.z - startZ) * textureScale.y));

            if (i != 0 && s != 0) {
              // The second index is the vertex just before the new one in this column and the
              // first is the same row one column back, so the quad joins the last two rows of the
              // previous and current columns.
              makeQuad(
                triangles,
                nodes.Count - 2 - segmentsZ * (lines.Length - 1) - 1,
                nodes.Count - 2
              );
            }
          }
        }
      }
      // create mesh
      mesh = new Mesh();
      mesh.vertices = nodes.ToArray();
      mesh.triangles = triangles.ToArray();
      mesh.uv = uvs.ToArray();
      mesh.RecalculateNormals();
      mesh.hideFlags = HideFlags.HideAndDontSave;
      meshFilter.mesh = mesh;
    }

    /// <summary>
    /// Binary search for the segment whose normalized range holds t, then Hermite interpolation
    /// inside it: with [0, 0.75, 1.000001] and t = 0.9 it picks segment 1 at local fraction about
    /// 0.6.
    /// </summary>
    private static Vector3 getPoint(List<Vector2> verts, float[] floats, float t) {
      int l = 0;
      int r = floats.Length - 2;
      while (l < r) {
        int c = (l + r)/2;
        if (floats[c+1] + 0.000001f < t) {
          l = c + 1;
        } else {
          r = c;
        }
      }

      return Ferr2D_Path.HermiteGetPt(verts, l, (t - floats[l]) / (floats[l + 1] - floats[l]));
    }

    public Vector3 normalizedToGlobal(float x, float y) {
      init();
      // y spreads across the paths: with three paths, y = 0.75 gives pair 1 at fraction 0.5, while
      // y below 0 or at 1 and above pins to the first or last path.
      float t = y * (lines.Length - 1);
      int n = Mathf.FloorToInt(t);
      t -= n;

      if (n < 0) {
        n = 0;
        t = 0f;
      } else if (n >= lines.Length - 1) {
        n = lines.Length - 2;
        t = 1f;
      }

      int leftIndex = n;

      float xFixed = Mathf.Clamp01(x);

      Vector3 globalPointT1 =
        lines[leftIndex].transform.TransformPoint(getPoint(lines[leftIndex].pathVerts, lengths[leftIndex], xFixed));
      Vector3 globalPointT2 =
        lines[leftIndex + 1].transform.TransformPoint(getPoint(lines[leftIndex + 1].pathVerts, lengths[leftIndex + 1],
          xFixed));

      float tClamped = Mathf.Clamp01(t);
      float newY = Mathf.Lerp(globalPointT1.y, globalPointT2.y, curveZ.Evaluate(tClamped));

      Vector3 global = Vector3.Lerp(globalPointT1, globalPointT2, tClamped);
      global.y = newY;
      // The point is in world space, matching the mesh vertices before their conversion to local
      // space.
      return global;
    }

    /// <summary>
    /// Bridges two paths with segments columns of segmentsZ + 1 vertices each, walking both paths
    /// with calcPercentage; nodes, uvs and triangles must already be allocated.
    /// </summary>
    private void addPart(Ferr2D_Path pathA, Ferr2D_Path pathB, int segments, float width) {
      List<Vector2> vertsA = pathA.pathVerts;
      float lengthA = calcLength(vertsA);
      List<Vector2> vertsB = pathB.pathVerts;
      float lengthB = calcLength(vertsB);

      int sA = 0;
      float pA = 0f;
      int sB = 0;
      float pB = 0f;
      float zA = pathA.transform.position.z;
      float zB = pathB.transform.position.z;
      float dZ = Mathf.Abs(zA - zB);
      for (int i = 0; i <= segments; i++) {
        float t = (float)i / (float)segments;
        float tA = calcPercentage(vertsA, lengthA, ref sA, ref pA, t);
        float tB = calcPercentage(vertsB, lengthB, ref sB, ref pB, t);
        Vector3 globalPointT1 = pathA.transform.TransformPoint(Ferr2D_Path.HermiteGetPt(vertsA, sA, tA));
        Vector3 globalPointT2 = pathB.transform.TransformPoint(Ferr2D_Path.HermiteGetPt(vertsB, sB, tB));

        for (int s = 0; s <= segmentsZ; s++) {
          float tZ = (float)s / segmentsZ;
          float y = Mathf.Lerp(globalPointT1.y, globalPointT2.y, curveZ.Evaluate(tZ));

          Vector3 global = Vector3.Lerp(globalPointT1, globalPointT2, tZ);
          global.y = y;
          Vector3 local = transform.InverseTransformPoint(global);
          nodes.Add(local);
          uvs.Add(new Vector2(width * textureScale.x * t, dZ * textureScale.y * tZ));

          if (i != 0 && s != 0) {
            makeQuad(triangles, nodes.Count - segmentsZ - 3, nodes.Count - 2);
          }
        }
      }
    }

    /* move a index through the line */

    private static float calcPercentage(List<Vector2> verts, float len, ref int segment, ref float segmentPercentage,
      float t) {
      // Advances segment and segmentPercentage, the length fraction before that segment, until t
      // lies in the current segment, and returns the fraction within it; the state persists across
      // calls, so t must not decrease between them.
      float p = (t - segmentPercentage) /
                (Vector2.Distance(verts[segment], verts[segment + 1]) / len);
      while (p > 1f) {
        segmentPercentage += Vector2.Distance(verts[segment], verts[segment + 1]) / len;
        segment++;
        if (segment <= verts.Count - 2) {
          p = (t - segmentPercentage) / (Vector2.Distance(verts[segment], verts[segment + 1]) / len);
        } else {
          p = 0f;
        }
      }
      return p;
    }

    private float calcLength(List<Vector2> verts) {
      float len = 0f;
      for (int i = 0; i < verts.Count - 1; i++) {
        len += Vector2.Distance(verts[i], verts[i + 1]);
      }
      return len;
    }

    /// <summary>
    /// Two triangles over four consecutive vertices.
    /// </summary>
    private void makeQuad(List<int> triangles, int startIndex) {
      triangles.Add(startIndex);
      triangles.Add(startIndex + 1);
      triangles.Add(startIndex + 2);
      triangles.Add(startIndex + 1);
      triangles.Add(startIndex + 3);
      triangles.Add(startIndex + 2);
    }

    private void makeQuad(List<int> triangles, int startIndex1, int startIndex2) {
      triangles.Add(startIndex1);
      triangles.Add(startIndex1 + 1);
      triangles.Add(startIndex2);
      triangles.Add(startIndex1 + 1);
      triangles.Add(startIndex2 + 1);
      triangles.Add(startIndex2);
    }

    private void drawX(Vector2 point, float size, Color color, float duration) {
      Debug.DrawLine(new Vector3(point.x - size, point.y - size), new Vector3(point.x + size, point.y + size), color,
        duration);
      Debug.DrawLine(new Vector3(point.x + size, point.y - size), new Vector3(point.x - size, point.y + size), color,
        duration);
    }
  }
}
