/*
 * Popup holding a close button and a watch-ad button. It hides itself on close, and the watch-ad
 * click is left for outside subscribers.
 */
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using com.beltelor.LORVARELLib.Functional;
using JetBrains.Annotations;

namespace Assets.Code.Screens.LevelFinish
{
    public class FreeCoinsPopup : MonoBehaviour, IMB_Start
    {
        [SerializeField, NotNull] UIClickForwarder _close;
        [SerializeField, NotNull] UIClickForwarder _watchAd;

        public UIClickForwarder watchAd => _watchAd;
        public UIClickForwarder closeButton => _close;

        /// <summary>
        /// Closing deactivates rather than destroys the popup, so it can be shown again by
        /// reactivating it; Start runs once, so the close button is subscribed only once.
        /// </summary>
        public void Start() => 
            _close.onClick.subscribe(gameObject, _ => gameObject.SetActive(false));
    }
}
