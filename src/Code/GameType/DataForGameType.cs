/*
 * Abstract base for the per-game-type settings component: loading visuals, the game's IAP set, its
 * worlds, background audio, optional voice-over and logo prefabs, prefab sets and car count
 * limits. Subclasses must say whether they carry mini-game and car customization data and may
 * extend allIAPs, which gathers every purchase item with a label naming where it came from.
 * OnValidate passes Unity's editor validation on to gameIAPs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AdvancedInspector;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Cars.Customizable;
using Assets.Code.MiniGames;
using Assets.Code.UI;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELGame.Purchases.sweet_pricing;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using Assets.Code.Screens;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Utilities;
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityOptionFloat = com.beltelor.LORVARELLib.unity_serialization.UnityOptionFloat;
using UnityOption = com.beltelor.LORVARELLib.unity_serialization.UnityOption;
using UnityOptionUIntArray = com.beltelor.LORVARELLib.unity_serialization.UnityOptionUIntArray;

namespace Assets.Code.GameType {
  public abstract class DataForGameType : MonoBehaviour, IMB_OnValidate {
    [FormerlySerializedAs("loadingText"), Help(HelpType.Info, "Image of a 'Loading' text in a fancy painted image")]
    public Sprite loadingTextImage;
    [Help(HelpType.None, "Outline Color is not used")]
    public GraphicStyle loadingStyle;

    [FormerlySerializedAs("iaps")] public GameIAPs gameIAPs;
    [FormerlySerializedAs("backgrounAudioVolume")] public float backgroundAudioVolume = 1f;

    [NotNull] [NonEmpty] public WorldBinding[] worlds;

    [NotNull] public AudioClip backgroundAudio;

    [SerializeField, Group(GROUP_OPTIONAL)] SoundModule _voiceOver;
    public Option<SoundModule> voiceOver => F.opt(_voiceOver);

    [SerializeField, Group(GROUP_OPTIONAL)] LogoUIBinding _logoUiPrefab;
    public Option<LogoUIBinding> logoUiPrefab => F.opt(_logoUiPrefab);
    [SerializeField, NotNull] Sprite _playIcon;
    public Sprite playIcon => _playIcon;

    public GamePrefabs gamePrefabs;
    public TryMoreGamesLORVARELModule tryMoreGamesLORVARELModule;
    public abstract Option<MiniGamesData> miniGamesData { get; }
    public abstract Option<CustomizationData> customizationData { get; }

    public UnityOptionGameCarLimits gameCarLimits => _gameCarLimits;
    [Serializable]
    public class UnityOptionGameCarLimits : com.beltelor.LORVARELLib.unity_serialization.UnityOption<GameCarLimits> {
      public UnityOptionGameCarLimits() { }
      public UnityOptionGameCarLimits(Option<GameCarLimits> value) : base(value) { }
    }
    /// <summary>
    /// Defaults to at most 60 cars in the game, at least 20 in the first world and at least 4 in
    /// each other world; being an option, a game type can also hold no limits at all.
    /// </summary>
    [SerializeField]
    UnityOptionGameCarLimits _gameCarLimits = new UnityOptionGameCarLimits(
      F.some(new GameCarLimits(
        maxCarsInGame: 60,
        minCarsInFirstWorld: 20,
        minCarsInOtherWorlds: 4
      ))
    );

    public UnityOptionGGPromotion greedyGamePromotion;

    [Serializable]
    public class GameCarLimits {
      [SerializeField]
      ushort _maxCarsInGame;
      [SerializeField]
      ushort _minCarsInFirstWorld;
      [SerializeField]
      ushort _minCarsInOtherWorlds;

      public GameCarLimits(
        ushort maxCarsInGame, ushort minCarsInFirstWorld, ushort minCarsInOtherWorlds
      ) {
        _maxCarsInGame = maxCarsInGame;
        _minCarsInFirstWorld = minCarsInFirstWorld;
        _minCarsInOtherWorlds = minCarsInOtherWorlds;
      }

      public ushort maxCarsInGame => _maxCarsInGame;
      public ushort minCarsInFirstWorld => _minCarsInFirstWorld;
      public ushort minCarsInOtherWorlds => _minCarsInOtherWorlds;
      /// <summary>
      /// For the default limits this gives "[max game=60, min world 1=20, min other=4]".
      /// </summary>
      public override string ToString() => 
        $"[max game={maxCarsInGame}, min world 1={minCarsInFirstWorld}, min other={minCarsInOtherWorlds}]";
    }

    /// <summary>
    /// Labels each world's IAP with its array position, so two worlds add "worlds[0]" and
    /// "worlds[1]" after the store-specific game IAPs; the sequence is lazy, so worlds is read when
    /// it is enumerated, not when this returns.
    /// </summary>
    public virtual IEnumerable<UnvalidatedIAP> allIAPs(IAP.Store store) {
      var worldIaps = worlds.Select((w, idx) => new UnvalidatedIAP($"{nameof(worlds)}[{idx}]", w.iapData));
      return gameIAPs.all(store.storeKind).Concat(worldIaps);
    }

    protected DataForGameType() {}

    const string GROUP_OPTIONAL = "Optional";

    /// <summary>
    /// Throws NullReferenceException if gameIAPs is unassigned.
    /// </summary>
    public void OnValidate() => gameIAPs.OnValidate();

    /// <summary>
    /// Gives the concrete subclass name, such as "DataForGameTypePony".
    /// </summary>
    public override string ToString() => GetType().Name;
  }
}
