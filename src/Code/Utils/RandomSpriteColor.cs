/*
 * Tints the SpriteRenderer once, on Start, with a random color between from and to, interpolating
 * either in HSV or in RGB.
 */
namespace Assets.Code.Utils 
{
    using System.Linq;
    using com.beltelor.LORVARELLib.Extensions;
    using UnityEngine;

    /// <summary>
    /// Color a sprite to a random color between @from and @to.
    /// </summary>
    [RequireComponent(typeof (SpriteRenderer))]
    public class RandomSpriteColor : MonoBehaviour
    {
        public Color from;
        public Color to;
        public bool hsv = true;

        void Start() {
            var r = GetComponent<SpriteRenderer>();
            var a = from;
            var b = to;
            if (hsv)
            {
                // In HSV mode both endpoints are converted, the Lerp below runs on the converted
                // channels, and the result is converted back before it is assigned.
                a = a.RGBToHSV();
                b = b.RGBToHSV();
            }

            var c = Color.Lerp(a, b, Random.value);

            if (hsv)
            {
                c = c.HSVToRGB();
            }

            r.color = c;
        }
    }
}
