/*
 * A map-style level panel that holds a button template and a list of anchor positions, which the
 * validation attributes require to be set and non-empty.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using UnityEngine;

#pragma warning disable 649

namespace Assets.Code.Screens.ScreenElements {
  public class LevelSelectPanelMap : LevelSelectPanelBase, IWorldBoundedScreenElement {
    [SerializeField, NotNull] private LevelButton button;
    [SerializeField, NotNull, NonEmpty] private List<RectTransform> buttonPositions;
  }
}
