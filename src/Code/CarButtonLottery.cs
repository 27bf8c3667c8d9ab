/*
 * A car display that shows either a price or the car's name, depending on whether the skin model
 * is unlocked. setModel draws the car, writes the price and applies the current unlock state at
 * once, then follows later changes of that state through a subscription.
 */
using AdvancedInspector;
using Assets.Code.Cars.Customizable;
using Assets.Code.Models;
using JetBrains.Annotations;
using unity_setting_handles;
using UnityEngine;
using UnityEngine.UI;

using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Reactive;

namespace Assets.Code
{
    public class CarButtonLottery : CarSpritesDisplay 
    {
        [SerializeField, NotNull, Inspect( RenderList = RenderList.Default )]
        private GameObject priceTextGO;

        [SerializeField, NotNull, Inspect( RenderList = RenderList.Default )]
        private GameObject carNameGO;

        [SerializeField, NotNull, Inspect( RenderList = RenderList.Default )]
        private Text priceText;

        private ISubscription modelSubscription = Subscription.empty;

        /// <summary>
        /// The car is drawn at scale 25 instead of the base class default of 30.
        /// </summary>
        public void setModel(CarsSkinModel model, int price, CarMaterialFactory carMaterialFactory)
        {
            setCarWithCurrentParts(model, carMaterialFactory, 25f);
            priceText.text = price.ToString();
            showNameOrPrice(model.isUnlocked.value);

            // The previous model's subscription is dropped first, so a button reused for another
            // car stops following the old car's unlock flag. The field starts as
            // Subscription.empty, so there is always something to unsubscribe.
            modelSubscription.unsubscribe();
            modelSubscription =
                model.isUnlocked.subscribe(gameObject, showNameOrPrice);
        }

        /// <summary>
        /// true shows the name and hides the price, false does the reverse, so exactly one of the
        /// two objects is active after each call.
        /// </summary>
        private void showNameOrPrice(bool showName)
        {
            priceTextGO.gameObject.SetActive(!showName);
            carNameGO.gameObject.SetActive(showName);
        }
    }
}
