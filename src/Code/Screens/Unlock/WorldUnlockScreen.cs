/*
 * Unlock screen for a world, adding a pay-with-coins button and coin price text to the ad-backed
 * item unlock flow. The nested Init exposes those fields from the scene object and sets the item
 * price from the selected world when the screen is entered.
 */
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Unlock {
  public class WorldUnlockScreen : ItemUnlockScreenWithAds {
    /// <summary>
    /// Exposes the serialized scene fields to the screen flow and reads the selected world's value
    /// at entry time, not at construction.
    /// </summary>
    public new class Init : ItemUnlockScreenWithAds.Init {
      private readonly WorldUnlockScreen backing;
      private readonly IRxVal<Models.WorldModel> selectedWorld;
      public Init(WorldUnlockScreen backing, Future<LORVARELAds> adsF, LORVARELAnalytics analytics, IRxVal<Models.WorldModel> selectedWorld)
      : base(backing, adsF, analytics, enums.ScreensEnum.WorldUnlock) {
        this.backing = backing;
        this.selectedWorld = selectedWorld;
      }

      public UIClickForwarder buyWithCoins { get { return backing._buyWithCoins; } }
      public Text coinPrice { get { return backing._coinPrice; } }

      /// <summary>
      /// The screen counts as having active buttons if the base does or if the coin button's own
      /// object is active.
      /// </summary>
      public override bool hasActiveButtons
      { get { return base.hasActiveButtons || backing._buyWithCoins.gameObject.activeSelf; } }

      public override void onEnter() {
        base.onEnter();
        // setItemPrice runs once for each value the optional purchase info holds, so no price is
        // set when the world has none.
        foreach (var purchase in selectedWorld.value.purchaseInfoOpt) {
          setItemPrice(purchase);
        }
      }

      /// <summary>
      /// The screen flow works on the scene object behind this, not on the Init wrapper.
      /// </summary>
      public override GameObject gameObject { get { return backing.gameObject; } }
    }

    [SerializeField] private UIClickForwarder _buyWithCoins;
    [SerializeField] private Text _coinPrice;
  }
}
