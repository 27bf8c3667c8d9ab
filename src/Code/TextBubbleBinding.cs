/*
 * Holds references to a Text and a DOTween animation, assigned in the inspector, and adds no
 * behaviour of its own.
 */
using AdvancedInspector;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code
{
	public class TextBubbleBinding : MonoBehaviour {
		[Inspect( RenderList = RenderList.Default )]
		public Text text;

		[Inspect( RenderList = RenderList.Default )]
		public DOTweenAnimation popupAnim;
	}
}
