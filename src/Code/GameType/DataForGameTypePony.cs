/*
 * Game-type settings for a pony variant: it holds mini-game data and the pony customize screen
 * prefab, and always reports no car customization data.
 */
using AdvancedInspector;
using Assets.Code.Cars.Customizable;
using Assets.Code.MiniGames;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using Assets.Code.Screens;
using JetBrains.Annotations;
using UnityEngine;
using UnityOption = com.beltelor.LORVARELLib.unity_serialization.UnityOption;
using UnityOptionFloat = com.beltelor.LORVARELLib.unity_serialization.UnityOptionFloat;
using UnityOptionUIntArray = com.beltelor.LORVARELLib.unity_serialization.UnityOptionUIntArray;

namespace Assets.Code.GameType {
  public class DataForGameTypePony : DataForGameType {
    [SerializeField, NotNull] UnityOptionMiniGames _miniGamesData;
    public override Option<MiniGamesData> miniGamesData => _miniGamesData;
    public PonyCustomizeScreen ponyScreenPrefab;

    public override Option<CustomizationData> customizationData { get { return F.none<CustomizationData>(); }}
  }
}
