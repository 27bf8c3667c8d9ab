/*
 * Shows an offerwall button only while the offerwall is ready. The image starts hidden, init may
 * swap its texture, readiness toggles its visibility, and a click reports analytics and opens the
 * offerwall.
 */
using System;
using Assets.Code.Init;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Option = com.beltelor.LORVARELLib.Functional.Option;

namespace Assets.Code {
	public class OfferwallButton : MonoBehaviour {
		[SerializeField] private com.beltelor.LORVARELLib.Components.UIClickForwarder button;
		[SerializeField] private Image image;
		void Awake() => image.enabled = false;

		public void init(
			GameHandledOfferwallFns gameHandled, Option<Texture2D> replacementTexture, 
			LORVARELAnalytics analytics
		) {
			foreach (var texture in replacementTexture) image.replaceSpriteTexture(texture);
			
			gameHandled.isReady.subscribe(gameObject, ready => image.enabled = ready);
			button.onClick.subscribe(gameObject, _ => {
				// The image's visibility doubles as the readiness flag, so clicks on a hidden
				// button do nothing.
				if (!image.enabled) return;
				analytics.report(new AE_UIButtonClick("Offerwall-click-fixed", null));
				gameHandled.show();
			});
		}
	}
}
