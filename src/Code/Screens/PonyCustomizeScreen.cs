/*
 * Lets the player dress a Spine pony skeleton with item and color pairings, grouped into tabs and
 * shown six at a time in a reused grid. All the wiring happens in the Init constructor. It loads
 * the saved static skin, creates the six item buttons and one tab button per tab, and ties every
 * subscription to the backing GameObject. The shared refreshSelection closure redraws the grid
 * from the active tab and the current offset, and tab switches, paging, clicks, unlock-all changes
 * and ad availability all call it. Clicking an unlocked item goes through addOrRemoveItem, which
 * edits ponySkin, saves it and reapplies it to the skeleton.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Pony;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using Assets.Code.Utils;

namespace Assets.Code.Screens {
  using enums;

  public class PonyCustomizeScreen : ScreenBehaviour {
    public SkeletonAnimation ponyAnimation;
    public UIClickForwarder play;
    public UIClickForwarder random;
    
    /** pages. */
    public UIClickForwarder
      prevButton,
      nextButton;

    /** tab and item lists. */
    [SerializeField] private List<TabData> tabsData;
    public PonyTabButton tabButtonPrefab;
    public RectTransform tabBar;

    public PonyItemButton itemButtonPrefab;
    public RectTransform itemsPanel;

    /** Items and skin selection partof this screen */
    [NonSerialized]
    public static PonySkin ponySkin;

    /// <summary>
    /// An item is paired only with entries whose category equals its own, so this list also decides
    /// how many grid cells each item takes.
    /// </summary>
    public List<ColorTabData> colorTabData;
    public UIClickForwarder buyAll;
    
    [Serializable]
    public class ColorTabData {
      public int category = 0;

      public Color colorLight = Color.white;

      public Color colorDark = Color.white;

      public Material material;

      /// <summary>
      /// Position in colorTabData, assigned by the Init constructor. It is the colorId stored in
      /// the skin and compared when checking whether an item is equipped.
      /// </summary>
      [NonSerialized]
      public int index;
    }

    [Serializable]
    private class TabData {
      public Sprite tabIcon;
      public List<ItemData> items;
    }

    [Serializable]
    public class ItemData {
      // Used to look up which slot in skeleton to pose
      [SpineSlot] public string name;
      /// <summary>
      /// These slots are set and removed together with the main slot, always in the same color.
      /// </summary>
      [SpineSlot] public string[] additionalNames;

      // Used to show in UI
      [SpineAtlasRegion] public string atlasRegion;

      public int category;

      public float iconScale = 1;
    }

    // Represents a pony item and its color
    public class ItemWithColor {
      public ItemData item;
      public ColorTabData colorData;

      public ItemWithColor(ItemData item, ColorTabData colorData) {
        this.item = item;
        this.colorData = colorData;
      }
    }

    /// <summary>
    /// The constructor builds and wires the whole screen; afterwards only onEnter, disable and item
    /// clicks change state.
    /// </summary>
    public class Init : DefaultScreen, IScreen, IUsableScreen {
      private readonly PonyCustomizeScreen backing;

      public override bool useBackground {
        get { return false; }
      }

      public override GameObject gameObject {
        get { return backing.gameObject; }
      }

      public UIClickForwarder play {
        get { return backing.play; }
      }

      public UIClickForwarder buyAll {
        get { return backing.buyAll; }
      }

      /// <summary>
      /// Fires when a locked item is clicked and no ads object is available to offer a rewarded
      /// video.
      /// </summary>
      public readonly com.beltelor.LORVARELLib.Reactive.IObservable<Unit> onLockedItemClick;

      /// <summary>
      /// One list of item and color pairings per tab, in tabsData order; the random button draws
      /// from these.
      /// </summary>
      private readonly List<List<ItemWithColor>> allTabItems = new List<List<ItemWithColor>>();
      private readonly LORVARELAnalytics analytics;
      private readonly IRxVal<Option<LORVARELAds>> adsRx;
      /// <summary>
      /// Set from ad availability in onEnter; it picks GET_FREE over GET_PREMIUM for locked items.
      /// </summary>
      private bool hasIncentivized;
      private ISubscription incentivizedAdSubscription = Subscription.empty;
      /// <summary>
      /// Both the number of grid buttons and the step used by the previous and next buttons.
      /// </summary>
      private const int ITEMS_PER_PANEL = 6;
      private readonly Action refreshSelection;

      public Init(
        PonyCustomizeScreen backing, IRxVal<bool> unlockedAll, Future<LORVARELAds> adsF, Option<ITLPIAB> iabOpt, LORVARELAnalytics analytics
      ): base(ScreensEnum.PonyCustomize, null) {
        this.backing = backing;
        this.analytics = analytics;

        // Buy-all stays hidden unless billing reports support, and from then on it is shown only
        // while not everything is unlocked.
        backing.buyAll.gameObject.SetActive(false);
        foreach (var iab in iabOpt.map(_ => _.billingSupported)) {
          iab.onComplete(supported => {
            if (supported.isNone) return;
            unlockedAll.subscribe(backing.gameObject, unlocked => backing.buyAll.gameObject.SetActive(!unlocked));
          });
        }
      

        // Indexes must be assigned before PonySkin is built and before pairings are made, because
        // both use them as color ids.
        for (var i = 0; i < backing.colorTabData.Count; i++) {
          backing.colorTabData[i].index = i;
        }
        // Initialize unlockables, add default ones
        var unlockables = new PonyUnlockables("pony-unlockables");

        PonyCustomizeScreen.ponySkin = new PonySkin(backing.colorTabData);
        PonyCustomizeScreen.ponySkin.readPrefs();
        PonyCustomizeScreen.ponySkin.apply(backing.ponyAnimation);

        var itemClick = new Subject<PonyItemButton>();
        var buttons = new List<PonyItemButton>();

        // Create grid of items
        for (var i = 0; i < ITEMS_PER_PANEL; i++) {
          var button = Instantiate(backing.itemButtonPrefab);
          button.transform.SetParent(backing.itemsPanel, false);
          button.gameObject.uiClick().subscribe(
            backing.gameObject, _ => {
              if (button.item != null) itemClick.push(button);
            }
          );
          buttons.Add(button);
        }

        // Create item buttons based on backing values
        {
          IRxRef<Tpl<PonyTabButton, TabData, List<ItemWithColor>>> activeTab = null;

          foreach (var tabData in backing.tabsData) {
            var items = new List<ItemWithColor>();
            
            // Counters restart for each tab. A pairing is unlocked by default when it falls on
            // page 1 or 2 within the first three of that page's six slots. For 14 pairings,
            // positions 0, 1, 2, 6, 7 and 8 are unlocked.
            var page = 1;
            var itemsInPage = 0;
            foreach (var item in tabData.items)
            foreach (var colorItem in backing.colorTabData) {
              // Compatible color and pony item
              if (item.category != colorItem.category) continue;
              itemsInPage++;
              if (itemsInPage > ITEMS_PER_PANEL) {
                itemsInPage = 1;
                page++;
              }
              var itemWithColor = new ItemWithColor(item, colorItem);
              items.Add(itemWithColor);
              if (page <= 2 && !(itemsInPage > 3))
                unlockables.unlock(new PonyItemData(itemWithColor));
            }

            var button = Instantiate(backing.tabButtonPrefab);
            button.transform.SetParent(backing.tabBar, false);
            button.setIcon(tabData.tabIcon);

            // The first tab built becomes the initial active tab; later tabs only replace it
            // through clicks.
            activeTab = activeTab ?? RxRef.a(F.t(button, tabData, items));

            button.gameObject.uiClick().subscribe(
              backing.gameObject, _ => {
                activeTab.value = F.t(button, tabData, items);
              }
            );

            allTabItems.Add(items);
          }

          // changes() yields previous and next values, and the previous tab's button is turned
          // off; the second subscription turns the new one on, including the initial value.
          activeTab
            .changes().subscribe(
              backing.gameObject,
              t => t.ua((prev, _) => prev._1.setActive(false))
            );
          activeTab
            .subscribe(backing.gameObject, next => next._1.setActive(true));

          // The index of the first pairing shown, not a page number; paging moves it by six.
          var selectedIndex = 0;
          refreshSelection =
            () => {
              // current panel
              var items = activeTab.value._3;
              if (items.Count == 0) return;
              // The offset is clamped into the list. With 8 pairings and offset 6 the grid shows
              // pairings 6 and 7 and hides four buttons; an offset of 12 becomes 7.
              if (selectedIndex < 0) selectedIndex = 0;
              if (selectedIndex >= items.Count) selectedIndex = items.Count - 1;

              for (var i = 0; i < ITEMS_PER_PANEL; i++) {
                var itemIdx = selectedIndex + i;
                var button = buttons[i];
                if (itemIdx >= items.Count) {
                  // Hide item
                  button.item = null;
                  button.setEquipped(false);
                }
                else {
                  // Show item
                  var item = items[itemIdx];
                  button.item = item;
                  // An item counts as equipped only if an active skin entry has the same slot name
                  // and the same color index.
                  var itemEquipped =
                    ponySkin.activeItems.Values.Any(pid => pid.name == item.item.name && pid.colorId == item.colorData.index);
                  button.setEquipped(itemEquipped);
                  
                  var lockType = PonyItemButton.LockType.UNLOCKED;
                  if (!unlockedAll.value) {
                    // Equipped items are never shown locked, even if they are not in the
                    // unlockables.
                    var locked = !itemEquipped && !unlockables.isUnlocked(new PonyItemData(item));
                    if (locked) lockType = hasIncentivized
                      ? PonyItemButton.LockType.GET_FREE
                      : PonyItemButton.LockType.GET_PREMIUM;
                  }
                  button.setLockType(lockType);
                }
              }

              backing.prevButton.gameObject.SetActive(selectedIndex > 0);
              // Next is shown while pairings remain past this page. With 8 pairings, offset 0
              // gives 0 < 2, so it is shown; offset 6 gives 6 < 2, so it is hidden.
              backing.nextButton.gameObject.SetActive(selectedIndex < items.Count - ITEMS_PER_PANEL);
            };
          adsRx = adsF.toRxVal();
          activeTab
            .subscribe(
              backing.gameObject, _ => {
                // Switching tabs always returns to the first page of that tab.
                selectedIndex = 0;
                refreshSelection();
              }
            );
          backing.prevButton
            .onClick.subscribe(
              backing.gameObject, _ => {
                // Previous is hidden at offset 0, and refreshSelection clamps any negative offset
                // back to 0.
                selectedIndex -= ITEMS_PER_PANEL;
                refreshSelection();
              }
            );
          backing.nextButton
            .onClick.subscribe(
              backing.gameObject, _ => {
                selectedIndex += ITEMS_PER_PANEL;
                refreshSelection();
              }
            );
          unlockedAll.subscribe(backing.gameObject, _ => refreshSelection());
          refreshSelection();
          var _onLockedItemClick = new Subject<Unit>();
          onLockedItemClick = _onLockedItemClick;
          itemClick.subscribe(
            backing.gameObject, button => {
              var item = button.item;

              // Unlocked or unlock-all items toggle on the skin right away; anything else goes
              // down the ad path.
              if (unlockables.isUnlocked(new PonyItemData(item)) || unlockedAll.value) {
                addOrRemoveItem(item);
                refreshSelection();
                button.sparkle();
              }
              else {
                var adsOptions = adsF.value;
                adsOptions.voidFold(
                  () => _onLockedItemClick.push(F.unit),
                  ads => {
                    // The item is unlocked only when the rewarded video completes, but the grid is
                    // refreshed either way so the lock state stays current.
                    foreach (var result in ads.showRewarded(this.analyticsScreenName())) {
                      result.videoWatched.onComplete(complete => {
                        if (complete) 
                          unlockables.unlock(new PonyItemData(item)); 
                        refreshSelection();
                      });
                    }
                  });
              }
            }
          );
        }

        // The skin is reset, then each tab equips one random unlocked pairing. A tab with no
        // unlocked pairings adds nothing.
        backing.random.onClick.subscribe(backing.gameObject, _ => {
          ponySkin.resetToDefault();

          // go through each tab and set a random item per category
          foreach (var tabItemGroup in allTabItems) {
            var randomUnlockedItem = tabItemGroup.Where(item => unlockables.isUnlocked(new PonyItemData(item))).ToArray() // convert to array, not to be immutable
              .random();

            foreach (var item in randomUnlockedItem)
              addOrRemoveItem(item);
          }
          
          refreshSelection();
        });
      }

      public override void onEnter() {
        base.onEnter();
        // Subscribed on every enter and dropped in disable. TestingShortcuts forces the
        // free-unlock label, but only after the real value has been reported to analytics.
        incentivizedAdSubscription = IncentivizedScreenHelper.hasIncentivized(adsRx).subscribe(
          NoOpDisposableTracker.instance,
          hasInc => {
            analytics.report(new AE_LORVARELAds_IncentivizedButtonRender(hasInc, this.analyticsScreenName()));
            hasIncentivized = hasInc || TestingShortcuts.enabled;
            refreshSelection();
          }
        );
      }

      public override void disable() {
        base.disable();
        incentivizedAdSubscription.unsubscribe();
      }

      /// <summary>
      /// Categories in mustContainExactlyOne always end up with the clicked item, so clicking the
      /// equipped one keeps it. Categories in canContainOneOrZero first drop every item with that
      /// category prefix, then toggle. All other categories simply toggle the clicked item and its
      /// additional slots.
      /// </summary>
      private void addOrRemoveItem(ItemWithColor item) {
        // Equip if not equipped
        var itemName = item.item.name;
        var colorId = item.colorData.index;
        var itemCat = PonySkin.getItemCategory(itemName);
        var equipSingle = PonySkin.mustContainExactlyOne.Contains(itemCat);
        var tryEquipSingle = equipSingle || PonySkin.canContainOneOrZero.Contains(itemCat);
        // This is read before the category removal below, so a one-or-zero item that was already
        // equipped is removed rather than equipped again.
        var containsItem = ponySkin.containsItem(itemName, colorId);

        // For special categories, at most one
        if (tryEquipSingle) ponySkin.removeWithPrefix(itemCat);

        if (containsItem && !equipSingle) {
          ponySkin.removeItem(itemName);
          foreach (var aName in item.item.additionalNames)
            ponySkin.removeItem(aName);
        }
        else {
          ponySkin.setItem(itemName, colorId);
          foreach (var aName in item.item.additionalNames)
            ponySkin.setItem(aName, colorId);
        }

        if (itemName.StartsWithFast("galva")) ponySkin.setItem("kunas", colorId);

        // Saved before applying, so the stored skin matches what the skeleton shows.
        ponySkin.savePrefs();
        ponySkin.apply(backing.ponyAnimation);
      }
    }
  }
}
