/*
 * Lets TweenColorBase drive a Light's colour. It reads and writes the same way as the
 * SpriteRenderer version and also returns originalColor from SetColor.
 */
using Assets.modules.code_events.Events;
using DG.Tweening;
using UnityEngine;
using Color = UnityEngine.Color;

namespace Assets.MiniScripts.Util
{
    [RequireComponent(typeof(Light))]
    class TweenDirectionalLightColor : TweenColorBase<Light>
    {
        public override Color SetColor(Color color = new Color())
        {
            component.color = color;
            return originalColor;
        }

        public override Color SetOriginalColor() {
            return component.color;
        }
    }
}
