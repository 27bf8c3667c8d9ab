/*
 * Tweens the renderer's main texture offset linearly to endValue over duration, restarting
 * endlessly, and cleans up the tween and material when destroyed.
 */
namespace Assets.Code.Utils
{
    using DG.Tweening;
    using UnityEngine;

    /// <summary>
    /// Animate Main Texture Offset on an infinite loop using DOTween.
    /// </summary>
    public class TextureOffsetAnimation : MonoBehaviour 
    {
        public Vector2 endValue;
        public float duration;

        private Material material;
        private Tween tween;

        void Awake() {
            // Reading material gives this renderer its own material instance, which is why
            // OnDestroy destroys it along with killing the tween.
            var m = material = GetComponent<Renderer>().material;
            tween = DOTween.To(() => m.mainTextureOffset,
                      v => m.mainTextureOffset = v, endValue, duration)
                .SetEase(Ease.Linear).SetLoops(-1);
        }

        void OnDestroy() {
            if (tween != null) tween.Kill();
            if (material != null) Destroy(material);
        }
    }
}
