/*
 * Holds the Inspector references for one daily reward slot: its background states, checkmark
 * objects, coin and box tier objects, day texts and a coin transfer binding.
 */
using System.Collections.Generic;
using Assets.Code.Currency;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Daily {
  public class DailyRewardBinding : MonoBehaviour {

    public GameObject activeBackground;
    public GameObject passiveBackground;
    public GameObject checkmark;
    public GameObject checkmarkBox;

    public List<GameObject> coinRewardTiers;
    public List<GameObject> boxesRewardTiers;

    public Text dayText;
    public Text dayAmount;

    public CoinTransferBinding coinTransferBinding;

  }
}
