/*
 * Defines the shared base for item-unlock screens, which offer a buy-one-item button and a
 * buy-all-content button, each with its own price label. The nested Init binds to the serialized
 * screen, hides both buttons and blanks both labels when it is built. A button appears only once
 * its store price arrives through setItemPrice or setAllContentPrice, and that call also fills the
 * label. disableNoAds shows one list of objects and hides another.
 */
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.dispose;
using UnityEngine;
using UnityEngine.UI;
using JetBrains.Annotations;
using com.beltelor.LORVARELLib.Functional;
using static com.beltelor.LORVARELLib.Functional.F;

namespace Assets.Code.Screens.Unlock {
  public abstract class ItemUnlockScreen : ScreenBehaviour {
    [SerializeField] protected UIClickForwarder _buyOneItem, _buyAllContent;
    [SerializeField] protected Text oneItemPrice, allContentPrice;
    [SerializeField] private GameObject[] noAdsObjectsToEnable, noAdsObjectsToDisable;

    public abstract class Init : DefaultScreen, IHasBuyWholeGameButton {
      private readonly ItemUnlockScreen backing;
      public UIClickForwarder buyOneItem => backing._buyOneItem;
      public UIClickForwarder buyAllContent => backing._buyAllContent;

      /// <summary>
      /// Holds the pending price subscription for each button, empty at first, so a later setPrice
      /// call can unsubscribe the earlier one.
      /// </summary>
      private Option<ISubscription> oneItemPriceSubscription = none<ISubscription>();
      private Option<ISubscription> allContentPriceSubscription = none<ISubscription>();

      public bool buyAllContentActive {
        get {
          return buyAllContent.gameObject.activeSelf;
        }
        set {
          buyAllContent.gameObject.SetActive(value);
        }
      }
      /// <summary>
      /// Always true here, while WorldSelectScreen.Init reports false for the same member.
      /// </summary>
      public bool buyAllContentHasPrice => true;

      protected Init(ItemUnlockScreen backing, ScreensEnum screenType, string nameSuffix = null) : base(screenType, nameSuffix) {
        this.backing = backing;
        backing._buyOneItem.gameObject.SetActive(false);
        backing._buyAllContent.gameObject.SetActive(false);
        // The chained assignment blanks both price labels with one value.
        backing.oneItemPrice.text = backing.allContentPrice.text = "";
      }

      public override GameObject gameObject => backing.gameObject;

      /// <summary>
      /// True once either button is active, which happens after a price arrives or after
      /// buyAllContentActive is set.
      /// </summary>
      public virtual bool hasActiveButtons => backing._buyOneItem.gameObject.activeSelf || backing._buyAllContent.gameObject.activeSelf;

      public void setItemPrice(IAPState purchase) => setPrice(purchase, backing._buyOneItem, backing.oneItemPrice, ref oneItemPriceSubscription);

      public void setAllContentPrice(IAPState purchase) => setPrice(purchase, backing._buyAllContent, backing.allContentPrice, ref allContentPriceSubscription);

      /// <summary>
      /// The callback only activates the button and writes the price text, so the button stays
      /// hidden if no price ever arrives.
      /// </summary>
      public static void setPrice(IAPState iapState, Component button, Text text, ref Option<ISubscription> subscriptionOpt) {
        // Iterating the Option runs zero or one time, so the first call has nothing to
        // unsubscribe.
        foreach (var subscription in subscriptionOpt) subscription.unsubscribe();

        subscriptionOpt = some(iapState.storePrice
          .onCompleteCancellable(price => {
            button.gameObject.SetActive(true);
            text.text = price.price;
          }));
      }

      public void disableNoAds() {
        foreach (var g in backing.noAdsObjectsToEnable)
          g.SetActive(true);
        foreach (var g in backing.noAdsObjectsToDisable)
          g.SetActive(false);
      }
    }
  }
}
