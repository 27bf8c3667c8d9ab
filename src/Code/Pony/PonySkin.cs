/*
 * Keeps the pony's chosen items as a map from item name to item data, stores it in PlayerPrefs as
 * one '|'-joined string, and applies it to a Spine skeleton. apply rebuilds the skeleton and
 * splits its slots into item slots and body slots. It then tints item slots that have an active
 * entry and empties the others, and tints body slots from the body entry. Emptied eye slots are
 * kept in a list and emptied again after every skeleton update through a callback. Colours come
 * from the list given to the constructor, indexed by each item's colour id.
 */
using Assets.Code.Screens;
using com.beltelor.LORVARELLib.Extensions;
using Code.Extensions;
using Spine;
using Spine.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Spine;
using DG.Tweening;
using UnityEngine;


namespace Assets.Code.Pony {
  public class PonySkin {
    private const string PREFS_NAME = "pony-skin";
    /// <summary>
    /// Entries are separated by '|' and each is parsed by PonyItemData; readPrefs and
    /// resetToDefault fall back to this string.
    /// </summary>
    private const string DEFAULT_CONFIG = "akis_1:1|plaukai_1:1|uodega_1:1|galva_1:1|kunas:0";
    /// <summary>
    /// getItemCategory takes the first category that is a prefix of a name, so order matters; apply
    /// uses this list to tell item slots from body slots.
    /// </summary>
    public static string[] allItemCategories = new[] {
      CATEGORY_ACCESSORY, CATEGORY_EYE, CATEGORY_HAIR, CATEGORY_TAIL, CATEGORY_HEAD, CATEGORY_WING, CATEGORY_STICKER,
    };
    // categories that must have one item always
    public static string[] mustContainExactlyOne = new[] {
      CATEGORY_EYE, CATEGORY_HAIR, CATEGORY_TAIL, CATEGORY_HEAD,
    };
    // categories that can contain 1 item or an empty slot
    public static string[] canContainOneOrZero = new[] {
      CATEGORY_STICKER,
    };
    // categories that should be slightly brighter than their color
    public static string[] lighterColor = new[] {
      CATEGORY_WING,
    };

    public const string CATEGORY_ACCESSORY = "accessory";
    public const string CATEGORY_EYE = "akis";
    public const string CATEGORY_HAIR = "plaukai";
    public const string CATEGORY_TAIL = "uodega";
    public const string CATEGORY_WING = "sparnas";
    public const string CATEGORY_HEAD = "galva";
    public const string CATEGORY_STICKER = "lipdukas";
    public const string NAME_BODY = "kunas";

    private readonly List<PonyCustomizeScreen.ColorTabData> colorList;
    // name, value
    public Dictionary<string, PonyItemData> activeItems = new Dictionary<string, PonyItemData>();
    /// <summary>
    /// Eye slots emptied by fixSlots; skeletonUpdate clears their attachments again after each
    /// update, so an attachment set during the update does not stay visible.
    /// </summary>
    private readonly List<Slot> inactiveEyes = new List<Slot>();

    public PonySkin(List<PonyCustomizeScreen.ColorTabData> colorList) {
      this.colorList = colorList;
    }

    public void savePrefs() {
      // Entries are written in the order the dictionary enumerates its values.
      var prefs = String.Join("|", activeItems.Values.Select(it => it.serialize()).ToArray());

      PlayerPrefs.SetString(PREFS_NAME, prefs);
      PlayerPrefs.Save();
    }

    /// <summary>
    /// When the stored string fails to parse, for example because duplicate names make ToDictionary
    /// throw, the default config is used instead.
    /// </summary>
    public void readPrefs() {
      var prefs = PlayerPrefs.GetString(PREFS_NAME, DEFAULT_CONFIG);
      try {
        activeItems = parseData(prefs);
      }
      catch (Exception) {
        activeItems = parseData(DEFAULT_CONFIG);
      }
    }

    private Dictionary<string, PonyItemData> parseData(string data) {
      // Splits on '|', parses each piece and keys it by name; a duplicate name throws.
      return data.Split('|').Select(item => new PonyItemData(item)).ToDictionary(item => item.name);
    }


    // eg eye_1, colorId = 7
    public void setItem(string name, int color) {
      // Removing first lets setItem replace an existing entry, where Add alone would throw on the
      // duplicate key.
      removeItem(name);
      activeItems.Add(name, new PonyItemData(name, color));
    }

    public void removeItem(string name) {
      if (activeItems.ContainsKey(name)) {
        activeItems.Remove(name);
      }
    }

    public bool containsItem(string name, int color) {
      // False both when the name is absent and when it is stored with a different colour.
      return activeItems.ContainsKey(name) ? activeItems[name].colorId == color : false;
    }

    /// <summary>
    /// E.g. "plaukai_2" gives "plaukai"; a name that matches no category gives "none".
    /// </summary>
    public static string getItemCategory(string name) {
      foreach (var category in allItemCategories) {
        if (name.StartsWithFast(category)) return category;
      }
      return "none";
    }

    public void removeWithPrefix(string prefix) {
      var toRemoveItems = activeItems.Keys.Where(k => k.StartsWithFast(prefix)).ToArray();
      foreach (var item in toRemoveItems) {
        removeItem(item);
      }
    }

    public void apply(SkeletonAnimation ponyAnimation) {
      ponyAnimation.gameObject.EnsureComponent<PonySkinHelper>().setAnimation(ponyAnimation);

      // Forgets the eye slots of this pony's current skeleton, which is about to be replaced;
      // entries that belong to other skeletons stay.
      inactiveEyes.RemoveAll(slot => ponyAnimation.skeleton.slots.Contains(slot));
      resetSlots(ponyAnimation);

      ExposedList<Slot> slots = ponyAnimation.Skeleton.Slots;
      var bodySlots = new List<Slot>();
      var appSlots = new List<Slot>();

      // A slot whose name prefix is a known category is an item slot. Head slots also go into the
      // body list, so fixSlots decides whether they are shown while fixBodySlots tints them.
      foreach (var slot in slots) {
        string category = slotCategory(slot);
        if (allItemCategories.Contains(category)) {
          appSlots.Add(slot);
        } else {
          bodySlots.Add(slot);
        }
        if (isHead(slot.Data.Name)) {
          bodySlots.Add(slot);
        }
      }

      // Unsubscribing before subscribing keeps a single handler when apply is called again on the
      // same animation.
      ponyAnimation.UpdateComplete -= skeletonUpdate;
      ponyAnimation.UpdateComplete += skeletonUpdate;

      fixSlots(appSlots);
      fixBodySlots(bodySlots);
    }

    private static string slotCategory(Slot slot) {
      // Text before the first underscore, e.g. "akis_1" gives "akis"; a name without an
      // underscore, such as "kunas", is returned whole.
      return slot.data.Name.Split('_')[0];
    }

    private static void resetSlots(SkeletonAnimation ponyAnimation) {
      // A fresh skeleton built from the same data drops the attachments and colours set by an
      // earlier apply.
      ponyAnimation.skeleton = new Skeleton(ponyAnimation.skeleton.data);
    }

    private void skeletonUpdate(ISkeletonAnimation renderer) {
      for (int i = 0; i < inactiveEyes.Count; i++) {
        inactiveEyes[i].Attachment = null;
      }
    }

    private static bool isEye(string name) {
      return name.StartsWithFast(CATEGORY_EYE);
    }

    private static bool isHead(string name) {
      return name.StartsWithFast(CATEGORY_HEAD);
    }

    private static bool isWing(string name) {
      return name.StartsWithFast(CATEGORY_WING);
    }

    /// <summary>
    /// Each slot is matched by exact name against the active items. A matched slot that is not a
    /// head gets the item's two colours, lightened for lighterColor categories, and its material.
    /// If the colour lookup or the material update throws, the slot falls back to white. An
    /// unmatched slot loses its attachment, and an unmatched eye slot is also recorded in
    /// inactiveEyes.
    /// </summary>
    private void fixSlots(List<Slot> slots) {
      for (int i = 0; i < slots.Count; i++) {
        Slot slot = slots[i];
        var found = false;
        foreach (var item in activeItems.Values) {
          if (item.name == slot.data.Name) {
            found = true;
            if (!isHead(item.name)) {
              try {
                PonyCustomizeScreen.ColorTabData colors = itemColor(item);
                Color dark = colors.colorDark, light = colors.colorLight;
                if (lighterColor.Contains(slotCategory(slot))) {
                  dark = lightenColor(dark);
                  light = lightenColor(light);
                }
                slot.Set2Colors(dark, light);
                SpineAttachmentMaterial.attachmentUpdateMaterial(slot.attachment, colors.material);
              }
              catch (Exception) {
                slot.Set2Colors(Color.white, Color.white);
              }
            }
            break;
          }
        }
        if (!found) {
          slot.Attachment = null;
          if (isEye(slot.data.Name)) inactiveEyes.Add(slot);
        }
      }
    }

    private PonyCustomizeScreen.ColorTabData itemColor(PonyItemData data) {
      // colorId is used directly as the list index; an id outside the list throws, which fixSlots
      // catches.
      return colorList[data.colorId];
    }

    private void fixBodySlots(List<Slot> slots) {
      // Defaults to a white light colour and a mid-grey dark colour when the lookup yields no body
      // entry.
      Color light = Color.white, dark = new Color(.5f, .5f, .5f);
      // Each value that the body lookup yields replaces the defaults with the lightened colours of
      // its colour entry.
      foreach (var item in activeItems.get(NAME_BODY)) {
        light = lightenColor(itemColor(item).colorLight);
        dark = lightenColor(itemColor(item).colorDark);
      }
      for (int i = 0; i < slots.Count; i++) {
        Slot slot = slots[i];
        slot.Set2Colors(dark, light);
      }
    }

    public Color lightenColor(Color color) {
      // Converts to HSV, multiplies hue, value and alpha by 1 and saturation by .8, then converts
      // back, e.g. saturation .5 becomes .4.
      return color.RGBToHSV().mult(hue: 1, saturation: .8f, value: 1, alpha: 1).HSVToRGB();
    }

    public void resetToDefault() {
      // Replaces the whole map without saving it.
      activeItems = parseData(DEFAULT_CONFIG);
    }
  }
}
