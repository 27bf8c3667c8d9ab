using com.beltelor.TLPLib.Components;
using com.beltelor.TLPLib.Components.Interfaces;
using com.beltelor.TLPLib.Components.UI;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Reactive;
using UnityEngine;
using com.beltelor.TLPLib.Functional;
using JetBrains.Annotations;

namespace Assets.Code.Screens.LevelFinish
{
    public class FreeCoinsPopup : MonoBehaviour, IMB_Start
    {
        [SerializeField, NotNull] UIClickForwarder _close;
        [SerializeField, NotNull] UIClickForwarder _watchAd;

        public UIClickForwarder watchAd => _watchAd;
        public UIClickForwarder closeButton => _close;

        public void Start() => 
            _close.onClick.subscribe(gameObject, _ => gameObject.SetActive(false));
    }
}
