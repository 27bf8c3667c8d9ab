/*
 * Builds and caches meshes for wind-animated sprites, keyed by sprite, motion type and shift, and
 * supplies the shared material they are drawn with. Each mesh copies the sprite's geometry and
 * stores per-vertex values in its vertex colours: red and green are derived from position, and
 * blue holds the shift. getModifiedMesh returns the cached mesh, rebuilding it when forced or when
 * editing outside play mode. regenerateAll rebuilds every cached mesh in place.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets {
  public static class WindySpriteHelper {
    /// <summary>
    /// Used as the cache key, so equality covers all three fields, and any data with the same
    /// sprite, type and shift shares one mesh.
    /// </summary>
    public struct WindySpriteData {
      public readonly Sprite sprite;
      public readonly WindySprite.Type type;
      public readonly byte shift;

      public WindySpriteData(Sprite sprite, WindySprite.Type type, byte shift) {
        this.sprite = sprite;
        this.type = type;
        this.shift = shift;
      }

      public bool Equals(WindySpriteData other) {
        return Equals(sprite, other.sprite) && type == other.type && shift == other.shift;
      }

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is WindySpriteData && Equals((WindySpriteData) obj);
      }

      public override int GetHashCode() {
        unchecked {
          var hashCode = sprite != null ? sprite.GetHashCode() : 0;
          hashCode = (hashCode * 397) ^ (int) type;
          hashCode = (hashCode * 397) ^ shift.GetHashCode();
          return hashCode;
        }
      }
    }

    private static readonly Dictionary<WindySpriteData, Mesh> cache = new Dictionary<WindySpriteData, Mesh>();
    private static Material defaultMaterial;

    private static void generateMesh(WindySpriteData spriteData, Mesh mesh) {
      var sprite = spriteData.sprite;
      mesh.vertices = sprite.vertices.Select(v => (Vector3) v).ToArray();
      mesh.triangles = sprite.triangles.Select(t => (int) t).ToArray();
      mesh.uv = sprite.uv;

      var vertices = mesh.vertices;
      var colors = new Color32[vertices.Length];

      var bounds = sprite.bounds;
      var minY = bounds.min.y;
      var minX = bounds.min.x;
      // Dividing the size by 255 maps a vertex's offset from the minimum onto 0–255; a vertex at
      // the top of a sprite 2 units tall gives 2 / (2/255) = 255.
      var sizeY = bounds.size.y / 255f;
      var sizeX = bounds.size.x / 255f;

      // Any type other than these two leaves every colour at zero.
      if (spriteData.type == WindySprite.Type.CIRCULAR) {
        float maxRadius = 0;
        for (var i = 0; i < vertices.Length; i++) {
          maxRadius = Mathf.Max(maxRadius, vertices[i].magnitude);
        }

        // After this division, magnitude / maxRadius maps the farthest vertex to 255 and the pivot
        // to 0.
        maxRadius /= 255f;
        for (var i = 0; i < vertices.Length; i++) {
          colors[i].r = (byte) (vertices[i].magnitude / maxRadius);
          // Green is the horizontal position scaled by red, so it shrinks toward zero near the
          // pivot. A right-edge vertex with r = 128 gets 255 * 128 / 256 = 127.
          colors[i].g = (byte) ((vertices[i].x - minX) / sizeX * colors[i].r / 256);
          colors[i].b = spriteData.shift;
        }
      } else if (spriteData.type == WindySprite.Type.LINEAR) {
        for (var i = 0; i < vertices.Length; i++) {
          colors[i].r = (byte) ((vertices[i].y - minY) / sizeY);
          colors[i].g = (byte) ((vertices[i].x - minX) / sizeX);
          colors[i].b = spriteData.shift;
        }
      }

      mesh.colors32 = colors;
      mesh.hideFlags = HideFlags.HideAndDontSave;
    }

    public static Material getDefaultMaterial() {
      if (defaultMaterial == null) {
        defaultMaterial = new Material(Shader.Find("Sprites/Windy"));
        defaultMaterial.hideFlags = HideFlags.HideAndDontSave;
      }

      return defaultMaterial;
    }

    public static Mesh getModifiedMesh(WindySpriteData spriteData, bool force) {
      Mesh mesh;
      if (!cache.TryGetValue(spriteData, out mesh)) {
        mesh = new Mesh();
        generateMesh(spriteData, mesh);
        cache.Add(spriteData, mesh);
      }

      // In the editor outside play mode, the mesh is rebuilt on every call so that sprite edits
      // appear without clearing the cache.
      if (force || Application.isEditor && !Application.isPlaying) {
        mesh.Clear();
        generateMesh(spriteData, mesh);
      }

      return mesh;
    }

    public static void regenerateAll() {
      foreach (var pair in cache) {
        pair.Value.Clear();
        generateMesh(pair.Key, pair.Value);
      }
    }
  }
}
