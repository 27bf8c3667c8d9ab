/*
 * Drives the look of one car-part list row from a reactive button state. RefreshInit subscribes to
 * that state and, on each value, toggles the set-part and colored-background objects. It moves
 * three canvas groups between regular and selected sorting layers when selection changes, and
 * tweens the row's scale when the selection flag changes. Subclasses call init from their
 * constructor and may override setButtonState and refreshLayers to extend them. Every subscription
 * lands in the shared DisposableTracker, so Dispose ends them all and restores the scale.
 */
using System;
using Assets.Code.Cars.Customizable;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.sorting_layer;
using com.beltelor.LORVARELLib.Components.ui;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.ResourceReference;
using com.beltelor.LORVARELLib.Tween.fun_tween;
using JetBrains.Annotations;
using Smooth.Dispose;
using UnityEngine;
using Object = System.Object;

namespace Assets.Code.Screens.CarCustomization {
  public class CarPartListItemBase : MonoBehaviour {
    [SerializeField] [NotNull] protected RectTransform baseRect;
    [SerializeField] [NotNull] GameObject setPartGO;
    [SerializeField] [NotNull] GameObject coloredBackgroundGO;
    [SerializeField] [NotNull] protected SortingLayerReference backgroundLayer, foregroundLayer, selectedBackgroundLayer, selectedForegroundLayer, visualsLayer, selectedVisualsLayer;
    [SerializeField] Canvas[] backgroundCanvases, midleLayerCanvases, foregroundCanvases;
    /// <summary>
    /// Target scale while selected (1.2 on every axis by default); deselecting tweens back to
    /// Vector3.one.
    /// </summary>
    [SerializeField] Vector3 selectedScale = Vector3.one * 1.2f;

    public class RefreshInit : IDisposable, DynamicVerticalLayout.IElementView {
      readonly CarPartListItemBase backing;
      /// <summary>
      /// Shared by subclasses, which add their click subscriptions and the backing disposable, so
      /// one Dispose releases everything together.
      /// </summary>
      protected readonly DisposableTracker dt = new DisposableTracker();

      protected RefreshInit(CarPartListItemBase backing) {
        this.backing = backing;
      }

      /// <summary>
      /// Sets up three subscriptions on the same state: layer refresh, object toggling and the size
      /// tween.
      /// </summary>
      protected void init(IRxVal<ButtonStateData> buttonState) {
        buttonState
        .changesOpt()
        .subscribe(dt,
          tpl => {
            var lastStateOpt = tpl._1;
            var current = tpl._2;
            // Layers are redone only on the first value (no previous state) or when isSelected
            // differs from the previous one; a change to isSet or isUnlocked alone, e.g.
            // (false,false,true) to (false,true,true), skips this.
            if (lastStateOpt.isNone || lastStateOpt.exists(a => !a.isSelected.Equals(current.isSelected))) {
              refreshLayers(current);
            }
          }
        );
        // Every emitted state reaches setButtonState, including isSet and isUnlocked changes that
        // the layer subscription above ignores.
        buttonState.subscribe(
          dt,
          stateData =>
            setButtonState(stateData.isSelected, stateData.isSet, stateData.isUnlocked)
        );
        // Only the selection flag is mapped, so the tween is driven by that flag alone; the second
        // element of the change pair, the new flag, picks the target scale.
        buttonState.map(a => a.isSelected).changes().subscribe(dt, tpl => animateButtonSize(tpl._2));
      }

      protected virtual void setButtonState(bool isSelected, bool isSet, bool isUnlocked) {
        // In Unity UI the last sibling draws on top, so a selected row is not covered by its
        // neighbours.
        if (isSelected) backing.transform.SetAsLastSibling();
        backing.setPartGO.gameObject.SetActive(isUnlocked && isSet);
        // The colored background is hidden only for a row that is both locked and selected; a
        // locked unselected row keeps it.
        backing.coloredBackgroundGO.gameObject.SetActive(isUnlocked || !isSelected);
      }

      /// <summary>
      /// Each canvas group picks its selected or regular layer; an empty array leaves that group
      /// untouched.
      /// </summary>
      protected virtual void refreshLayers(ButtonStateData stateData) {
        foreach (var canvas in backing.backgroundCanvases) {
          var layer = stateData.isSelected ? backing.selectedBackgroundLayer : backing.backgroundLayer;
          layer.applyTo(canvas);
        }
        foreach (var canvas in backing.midleLayerCanvases) {
          var layer = stateData.isSelected ? backing.selectedVisualsLayer : backing.visualsLayer;
          layer.applyTo(canvas);
        }
        foreach (var canvas in backing.foregroundCanvases) {
          var layer = stateData.isSelected ? backing.selectedForegroundLayer : backing.foregroundLayer;
          layer.applyTo(canvas);
        }
      }

      void animateButtonSize(bool selected) {
        Vector3 toScale = selected ? backing.selectedScale : Vector3.one;
        // backOut overshoots slightly when growing, and quadOut settles without overshoot when
        // shrinking; both run over 0.3 seconds.
        Ease ease = selected ? Eases.backOut : Eases.quadOut;
        backing.baseRect.tweenScaleRelative(toScale, ease, .3f).managed().play();
      }

      public virtual void Dispose() {
        // Reset before disposing so the backing object does not stay enlarged or mid-tween after
        // this init is released.
        backing.baseRect.localScale = Vector3.one;
        dt.Dispose();
      }

      public RectTransform rectTransform => backing.baseRect;

      public struct ButtonStateData : IEquatable<ButtonStateData> {
        public readonly bool isSelected, isSet, isUnlocked;
        public ButtonStateData(bool isSelected, bool isSet, bool isUnlocked) {
          this.isSelected = isSelected;
          this.isSet = isSet;
          this.isUnlocked = isUnlocked;
        }

        public override string ToString() => $"ButtonStateData(isSelected: {isSelected}, isSet: {isSet}, isUnlocked: {isUnlocked})";

        public override int GetHashCode() {
          unchecked {
            int hashCode = 0;
            // Bools hash to 1 or 0, so (true,false,true) gives 1, then 1*397 XOR 0 = 397, then
            // 397*397 XOR 1 = 157608.
            hashCode = (hashCode*397) ^ isSelected.GetHashCode();
            hashCode = (hashCode*397) ^ isSet.GetHashCode();
            hashCode = (hashCode*397) ^ isUnlocked.GetHashCode();
            return hashCode;
          }
        }

        public bool Equals(ButtonStateData other) => isSelected.Equals(other.isSelected) && isSet.Equals(other.isSet) && isUnlocked.Equals(other.isUnlocked);

        public override bool Equals(Object obj) {
          if (ReferenceEquals(null, obj)) return false;
          return obj is ButtonStateData && Equals((ButtonStateData) obj);
        }

        public static bool operator ==(ButtonStateData left, ButtonStateData right) => left.Equals(right);
        public static bool operator !=(ButtonStateData left, ButtonStateData right) => !left.Equals(right);
      }
    }
  }
}
