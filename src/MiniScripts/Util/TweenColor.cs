/*
 * Lets TweenColorBase drive a SpriteRenderer's colour: SetOriginalColor reads it, and SetColor
 * writes it.
 */
using DG.Tweening;
using UnityEngine;
using Color = UnityEngine.Color;

namespace Assets.MiniScripts.Util
{
    [RequireComponent(typeof(SpriteRenderer))]
    class TweenColor : TweenColorBase<SpriteRenderer>
    {
        /// <summary>
        /// The default colour has all channels at zero. The return value is originalColor, not the
        /// colour just set.
        /// </summary>
        public override Color SetColor(Color color = new Color()) {
            component.color = color;
            return originalColor;
        }
        public override Color SetOriginalColor() {
            return component.color;
        }
    }
}
