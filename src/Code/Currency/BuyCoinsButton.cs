/*
 * Holds one coin offer's click forwarder and its amount, free-amount and price labels.
 */
using com.beltelor.LORVARELLib.Components;
using UnityEngine.UI;

namespace Assets.Code.Currency {
  public class BuyCoinsButton : UnityEngine.MonoBehaviour {
    public UIClickForwarder button;
    public Text amount, freeAmount, price;
  }
}
