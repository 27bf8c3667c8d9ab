/*
 * Shows a texture from a future in a UI image. Until the future completes, the image is tinted
 * with the loading color and a spinner is shown. On completion, a sprite made from the texture
 * replaces it and the tint returns to white.
 */
using System;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
namespace Assets.Code.Screens.MoreGames {
  public class ImageFromWWW : MonoBehaviour {
    [SerializeField] [JetBrains.Annotations.NotNull] Image image;
    [SerializeField] [JetBrains.Annotations.NotNull] [FormerlySerializedAs("loadingSpin")] Image loadingSpinner;
    [SerializeField] Color loadingBackgroundColor;
    public class Init : IDisposable {
            public readonly ImageFromWWW backing;
      public readonly Future<Texture2D> textureFtr;
      public Init(ImageFromWWW backing, Future<Texture2D> textureFtr) {
        this.backing = backing;
        this.textureFtr = textureFtr;
        // Clears any sprite left from earlier use so that an old image doesn't show while this one
        // loads.
        backing.image.sprite = null;
        showLoading(true);
        var self = this;
        textureFtr.onComplete(texture => {
          backing.image.sprite = texture.toSprite();
          self.showLoading(false);
        });
      }
      public void Dispose() {
        // Destroys the texture only if the future has already completed, then returns the view to
        // its loading look.
        foreach (var texture in textureFtr.value) UnityEngine.Object.Destroy(texture);
        showLoading(true);
      }
      void showLoading(bool show) {
        backing.image.color = show ? backing.loadingBackgroundColor : Color.white;
        backing.loadingSpinner.gameObject.SetActive(show);
      }
    }
  }
}
