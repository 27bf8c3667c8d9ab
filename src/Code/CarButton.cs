/*
 * A car display used as a button, extending CarSpritesDisplay with four references assigned in the
 * Unity inspector: a UIDownScaleWithSound component, two canvases and a background RectTransform.
 */
using AdvancedInspector;
using com.beltelor.LORVARELGame.Data;
using JetBrains.Annotations;
using unity_setting_handles;
using UnityEngine;
using UnityEngine.UI;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Data;

namespace Assets.Code
{
    public class CarButton : CarSpritesDisplay 
    {
        [SerializeField, NotNull, Inspect( RenderList = RenderList.Default )]
        private UIDownScaleWithSound _uiDownScale;

        [SerializeField, NotNull, Inspect( RenderList = RenderList.Default )]
        private Canvas _greenTextCanvas;

        [SerializeField, NotNull, Inspect( RenderList = RenderList.Default )]
        private Canvas _buttonCanvas;
        
        [SerializeField, NotNull, Inspect( RenderList = RenderList.Default )]
        private RectTransform _greenTextBackground;

        /// <summary>
        /// These getters only return the serialized fields, so other code can read the references
        /// but cannot reassign them.
        /// </summary>
        public UIDownScaleWithSound uiDownScale { get { return _uiDownScale; } }
        public Canvas greenTextCanvas { get { return _greenTextCanvas; } }
        public Canvas buttonCanvas { get { return _buttonCanvas; } }
        public RectTransform greenTextBackground { get { return _greenTextBackground; } }
    }
}
