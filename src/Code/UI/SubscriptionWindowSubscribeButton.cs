/*
 * Fills a subscription button's price and billing-period labels and exposes its click forwarder as
 * read-only.
 */
using System;
using JetBrains.Annotations;
using static com.beltelor.LORVARELGame.Purchases.SubscriptionIAP.GooglePlay;
using com.beltelor.LORVARELLib.Components;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI {
  public class SubscriptionWindowSubscribeButton : MonoBehaviour {
    [SerializeField, NotNull] Text price;
    [SerializeField, NotNull] Text period;
    [SerializeField, NotNull] UIClickForwarder _clickForwarder;

    [NotNull] public UIClickForwarder clickForwarder => _clickForwarder;

    /// <summary>
    /// The trailing slash makes the price read together with the period label, e.g. "4.99/" next to
    /// "Month".
    /// </summary>
    public void setPriceText(string priceText) => price.text = $"{priceText}/";

    public void setPeriod(BillingPeriod period) {
      this.period.text = periodToText(period);
    }

    static string periodToText(BillingPeriod period) {
      switch (period) {
        case BillingPeriod.WEEK:
          return "Week";
        case BillingPeriod.MONTH:
          return "Month";
        case BillingPeriod.THREE_MONTHS:
          return "3 Months";
        case BillingPeriod.SIX_MONTHS:
          return "6 Months";
        case BillingPeriod.YEAR:
          return "Year";
        default:
          // A BillingPeriod value that has no label here throws instead of showing an empty
          // period.
          throw new ArgumentOutOfRangeException(nameof(period), period, null);
      }
    }
  }
}
