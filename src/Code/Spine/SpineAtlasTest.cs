/*
 * Shows an atlas region on a mesh. It copies the page texture, sets every pixel inside the
 * region's UV rectangle to full opacity, and gives the copy to the material.
 */
using UnityEngine;
using Spine.Unity;

namespace Assets.Code.Spine {
  public class SpineAtlasTest : MonoBehaviour {
    [SerializeField] AtlasAsset atlasAsset;
    [SerializeField, SpineAtlasRegion] string atlasRegion;

    MeshFilter mf;
    MeshRenderer mr;

    void Awake() {
      mf = gameObject.AddComponent<MeshFilter>();
      mr = gameObject.AddComponent<MeshRenderer>();

      var region = atlasAsset.GetAtlas().FindRegion(atlasRegion);
      Material originalMaterial;
      mf.mesh = atlasAsset.GenerateMesh(atlasRegion, null, out originalMaterial);
      mr.material = originalMaterial;
      var mainTexture = Instantiate(
        (Texture2D)originalMaterial.mainTexture
      );

      var pixels = mainTexture.GetPixels32();

      // v and v2 can come in either order, so Min and Max settle the rows; e.g. u 0.25 and u2 0.5
      // on a 1024-wide texture give columns 256 to 511.
      int
        x1 = (int)(region.u * mainTexture.width), y2 = (int)(Mathf.Max(region.v, region.v2) * mainTexture.height),
        x2 = (int)(region.u2 * mainTexture.width), y1 = (int)(Mathf.Min(region.v, region.v2) * mainTexture.height);

      for (var x = x1; x < x2; x++) {
        for (var y = y1; y < y2; y++) {
          int i = x + y * mainTexture.width;
          var pixel = pixels[i];
          pixel.a = 255;
          pixels[i] = pixel;
        }
      }

      mainTexture.SetPixels32(pixels);
      mainTexture.Apply();

      originalMaterial.mainTexture = mainTexture;
    }
  }
}
