// The game's windy sprite: the sprite drawn as a mesh whose vertex colours tell the wind shader how far each point sways.
using UnityEngine;

namespace Assets {
  [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
  public class WindySprite : MonoBehaviour {
    // How the sway grows: with height (LINEAR) or with distance from the centre (CIRCULAR).
    public enum Type : byte { LINEAR, CIRCULAR }

    public Sprite sprite;
    public Type type;
    // Phase of the sway, so neighbours do not move together.
    public byte shift;

    void Awake() { if (sprite) regenerate(false); }

    public void regenerate(bool force) {
      if (!sprite) return;
      GetComponent<MeshFilter>().sharedMesh =
        WindySpriteHelper.getModifiedMesh(new WindySpriteHelper.WindySpriteData(sprite, type, shift), force);
      var meshRenderer = GetComponent<MeshRenderer>();
      meshRenderer.sharedMaterial = WindySpriteHelper.getDefaultMaterial();
      var block = new MaterialPropertyBlock();
      block.SetTexture("_MainTex", sprite.texture);
      meshRenderer.SetPropertyBlock(block);
    }
  }
}
