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

        void Awake() {
            var m = GetComponent<Renderer>().material;
            DOTween.To(() => m.mainTextureOffset,
                      v => m.mainTextureOffset = v, endValue, duration)
                .SetEase(Ease.Linear).SetLoops(-1);
        }
    }
}
