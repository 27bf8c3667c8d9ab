/*
 * Slot view that shows one block type's sprite and count. It turns clicks into a stream of that
 * slot's type.
 */
using System;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.ui;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Blocks {
  public class BlockInventorySlot : MonoBehaviour, ICarouselItem {
    [SerializeField, NotNull] Image blockRepresentation;

    [SerializeField, NotNull] Text blockCountText;
    [SerializeField, NotNull] UIClickForwarder clicked;

    IObservable<Option<BlockType>> __clickedOn;
    /// <summary>
    /// Built on first access and cached afterwards. The type is read when each click happens, so
    /// clicks before setBlockType emit None.
    /// </summary>
    public IObservable<Option<BlockType>> clickedOn =>
      __clickedOn ??
      (__clickedOn = clicked.onClick.map(_ => type));

    public Option<BlockType> type { get; private set; } = Option<BlockType>.None;

    public void setBlockAmount(uint blockAmount) =>
      blockCountText.text = $"{blockAmount}";
    
    /// <summary>
    /// Stores the type and swaps the displayed sprite. The count label is updated separately
    /// through setBlockAmount.
    /// </summary>
    public void setBlockType(BlockType type) {
      this.type = type.some();
      blockRepresentation.sprite = type.UIRepresentation;
    }

    GameObject ICarouselItem.gameObject => gameObject;
  }
}
