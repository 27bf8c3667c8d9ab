using System.Linq;
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;
using UnityEngine.UI;

namespace Code.Utils {
  public static class TextureSize {
    /// <summary>
    /// Adds a debug console entry that logs the textures the scene's sprites and images show, largest
    /// first.
    /// </summary>
    public static void registerTextureConsole() {
      DConsole.instance.onShow += dc => dc.registrarFor(nameof(TextureSize)).register("Log texture sizes", () => {
        var textures = Object.FindObjectsOfType<SpriteRenderer>().Select(r => r.sprite)
          .Concat(Object.FindObjectsOfType<Image>().Select(i => i.sprite))
          .Where(s => s && s.texture).Select(s => s.texture).Distinct()
          .OrderByDescending(t => t.width * t.height);
        foreach (var t in textures) Log.d.info($"{t.name}: {t.width}x{t.height}");
      });
    }
  }
}
