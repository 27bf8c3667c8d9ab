/*
 * Text version of TweenColorBase: SetColor writes the Text's color and returns originalColor, and
 * SetOriginalColor reads the Text's current color.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.MiniScripts.Util {
	[RequireComponent(typeof(Text))]
	class TweenTextUIColor : TweenColorBase<Text> { // EXAMPLE OF TWEENS
		public override Color SetColor(Color color = default) {
			component.color = color;
			return originalColor;
		}

		public override Color SetOriginalColor() {
			return component.color;
		}
	}
}
