/*
 * Holds the surprise-box view's buy and close buttons, box objects, glitter effect and price
 * label.
 */
using com.beltelor.LORVARELLib.Components;
using UnityEngine;

namespace Assets.Code.Currency {
  public class BuySupriseBoxBinding : UnityEngine.MonoBehaviour {
    public UIClickForwarder buyBoxButton, closeButton;
    public GameObject boxGameObject, delayStuff;
    public ParticleSystem glitterParticleSystem;
    public UnityEngine.UI.Text boxPriceText;
  }
}
