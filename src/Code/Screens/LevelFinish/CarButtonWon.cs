/*
 * Shows a car skin through the base class's current-parts rendering and exposes its close, play
 * and watch-ad buttons as click forwarders, which other code subscribes to.
 */
using Assets.Code.Cars.Customizable;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Components;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.Screens.LevelFinish
{
    public class CarButtonWon : CarSpritesDisplay
    {
        /// <summary>
        /// FormerlySerializedAs keeps scene and prefab values that were saved under the old field
        /// names "close" and "play".
        /// </summary>
        [SerializeField, NotNull, FormerlySerializedAs("close")]
        UIClickForwarder _close;
        [SerializeField, NotNull, FormerlySerializedAs("play")]
        UIClickForwarder _play;
        [SerializeField, NotNull] UIClickForwarder _watchAd;
        public UIClickForwarder close => _close;
        public UIClickForwarder play => _play;
        public UIClickForwarder watchAd => _watchAd;

        public void setModel(CarsSkinModel model, CarMaterialFactory carMaterialFactory) => setCarWithCurrentParts(model, carMaterialFactory, 20f);
    }
}
