/*
 * Holds a coin-transfer view's amount label and its coin and box pools, with a spinning-shine
 * variant.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Currency {
  public class CoinTransferBinding : UnityEngine.MonoBehaviour {
    public Text amount;
    public CoinPool coinPool, boxPool;
  }
  
  public class CoinTransferWithShineBinding : CoinTransferBinding {
    public RectTransform spinningShine;
  }
}
