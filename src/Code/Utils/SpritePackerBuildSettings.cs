using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Utils {
  /// <summary>
  /// The maximum texture size the sprite packer was told to use for this build's atlases; none when
  /// the build packs them at their own size.
  /// </summary>
  public static class SpritePackerBuildSettings {
    public static Option<int> textureOverride => Option<int>.None;
  }
}
