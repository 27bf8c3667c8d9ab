/*
 * Drives one item slot button and defines a small name-plus-color record for storing item choices.
 * Assigning item pushes the item's atlas region, two colors, material and icon scale into the
 * atlas renderer. setEquipped, setLockType and sparkle each toggle their own overlay independently
 * of the item. PonyItemData round-trips through a "name:colorId" string and compares by both
 * fields.
 */
using System;
using Assets.Code.Screens;
using static Assets.Code.Screens.PonyCustomizeScreen;
using Assets.Code.Spine;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Code.Pony {
  public class PonyItemButton : MonoBehaviour {
    public SpineAtlasRenderer atlasRenderer;
    public GameObject equippedImage;
    public GameObject getFreeImage;
    public GameObject getPremiumImage;
    public ParticleSystem sparkles;
    ItemWithColor _item;

    public ItemWithColor item {
      get { return _item; }
      set {
        _item = value;
        // A null item clears the icon region and hides both lock overlays; the colors, material
        // and scale set by an earlier item stay as they were.
        if (_item == null) {
          atlasRenderer.setAtlasRegion(string.Empty);
          setLockType(LockType.UNLOCKED);
        } else {
          atlasRenderer.setAtlasRegion(_item.item.atlasRegion);
          atlasRenderer.set2Colors(_item.colorData.colorDark, _item.colorData.colorLight);
          atlasRenderer.setMaterialPrototype(_item.colorData.material);
          // Scale is 20 times the item's iconScale on every axis, so an iconScale of 0.5 gives a
          // local scale of 10.
          atlasRenderer.transform.localScale = Vector3.one * 20 * _item.item.iconScale;
        }
      }
    }

    public void setEquipped(bool equiped) {
      equippedImage.SetActive(equiped);
    }
    
    public enum LockType { UNLOCKED, GET_FREE, GET_PREMIUM }
    public void setLockType(LockType lockType) {
      // UNLOCKED hides both overlays, and each other value shows exactly one of them.
      getFreeImage.SetActive(lockType == LockType.GET_FREE);
      getPremiumImage.SetActive(lockType == LockType.GET_PREMIUM);
    }

    public void sparkle() {
      if (sparkles) sparkles.Play();
    }
  }

  public struct PonyItemData {
    public string name;
    public int colorId;

    public PonyItemData(string name, int colorId) {
      this.name = name;
      this.colorId = colorId;
    }

    /// <summary>
    /// The name is the text before the first ':' and colorId is parsed from the next segment, so
    /// "hat:3" gives name "hat" and colorId 3. Input with no ':' or a non-integer segment there
    /// throws.
    /// </summary>
    public PonyItemData(string serialized) {
      var splitByDiv = serialized.Split(':');
      name = splitByDiv[0];
      colorId = int.Parse(splitByDiv[1]);
    }

    public PonyItemData(ItemWithColor item) {
      name = item.item.name;
      colorId = item.colorData.index;
    }

    public string serialize() {
      return name + ":" + colorId;
    }

    public bool Equals(PonyItemData other) {
      return string.Equals(name, other.name) && colorId == other.colorId;
    }

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      return obj is PonyItemData && Equals((PonyItemData) obj);
    }

    public override int GetHashCode() {
      unchecked {
        // The 397 multiplier and the XOR mix both fields. unchecked lets the product wrap instead
        // of throwing, and a null name hashes as 0.
        return ((name != null ? name.GetHashCode() : 0)*397) ^ colorId;
      }
    }
  }
}
