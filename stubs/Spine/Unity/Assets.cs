// Stand-in for spine-unity (Spine.Unity): the skeleton data and atlas assets, read from their text files.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Spine.Unity {
  public class AtlasAsset : ScriptableObject {
    public TextAsset atlasFile;
    public Material[] materials = new Material[0];
    Atlas atlas;

    /// <summary>
    /// A missing atlas file here yields an atlas read from empty text, cached for later calls;
    /// spine-unity logs an error and returns null, and does the same when no materials are set.
    /// </summary>
    public Atlas GetAtlas() => atlas ?? (atlas = new Atlas(atlasFile != null ? atlasFile.text : "", materials.Cast<object>().ToList()));

    // A quad showing one region, sized by the region's pixels times scale.
    public Mesh GenerateMesh(string name, Mesh mesh, out Material material, float scale = 0.01f) {
      var r = GetAtlas().FindRegion(name);
      material = null;
      if (r == null) return null;
      material = r.page.rendererObject as Material;
      mesh = mesh ?? new Mesh();
      float w = r.width * scale / 2, h = r.height * scale / 2;
      mesh.vertices = new[] { new Vector3(-w, -h, 0), new Vector3(-w, h, 0), new Vector3(w, h, 0), new Vector3(w, -h, 0) };
      mesh.uv = new[] { new Vector2(r.u, r.v2), new Vector2(r.u, r.v), new Vector2(r.u2, r.v), new Vector2(r.u2, r.v2) };
      mesh.triangles = new[] { 0, 1, 2, 2, 3, 0 };
      return mesh;
    }
  }

  public class SkeletonDataAsset : ScriptableObject {
    public AtlasAsset[] atlasAssets = new AtlasAsset[0];
    public TextAsset skeletonJSON;
    SkeletonData data;
    AnimationStateData stateData;

    public SkeletonData GetSkeletonData(bool quiet) {
      if (data != null) return data;
      if (skeletonJSON == null) {
        if (!quiet) Debug.LogError("Skeleton JSON file not set for SkeletonData asset: " + name);
        return null;
      }
      return data = SkeletonJson.read(skeletonJSON.text, atlasAssets.Where(a => a != null).Select(a => a.GetAtlas()).ToList());
    }

    public AnimationStateData GetAnimationStateData() {
      var d = GetSkeletonData(false);
      return d == null ? null : stateData ?? (stateData = new AnimationStateData(d));
    }
  }
}
