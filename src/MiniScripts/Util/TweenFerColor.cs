/*
 * Writes one colour into every material of the Renderer, but reads the starting colour from its
 * first material only.
 */
using UnityEngine;

namespace Assets.MiniScripts.Util {
    [RequireComponent(typeof(Renderer))]
    class TweenFerColor : TweenColorBase<Renderer> {
        
        public override Color SetColor(Color color=default(Color)) {
            int i = 0;  foreach (Material material in component.materials)  { component.materials[i++].color = color; }  
            // Returning originalColor is what gives StartColorTween its start colour.
            return originalColor;
        }

        public override Color SetOriginalColor() { return component.material.color; }
        
        
    }
}
