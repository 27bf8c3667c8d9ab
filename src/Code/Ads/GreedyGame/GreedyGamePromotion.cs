/*
 * A Unity asset that describes one promotion aimed at one country: a video path baked into the
 * build, a promoted car, a logo, textures, UI prefabs, a click URL and tracker URLs. Callers pass
 * a device country code to initFor. Only a code equal to the asset's target yields an Init, which
 * reads the asset's fields each time they are accessed. The loader in this document calls initFor
 * with the geocoded country.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using AdvancedInspector;
using Assets.Code.Cars;
using Assets.Code.UI;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Filesystem;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.unity_serialization;
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Ads.GreedyGame {
  [CreateAssetMenu(fileName = "GreedyGamePromotion", menuName = "Greedy Game/Promotion")]
  public class GreedyGamePromotion : ScriptableObject {
    [HideInInspector] public static readonly Duration PROMO_SCREEN_TIMEOUT = 5.seconds();

    [SerializeField, NotNull] string targetCountryCode;
    /// <summary>
    /// Plain string equality, so the match is case-sensitive: a target of "US" matches "US" but not
    /// "us", and a different or null code gives none.
    /// </summary>
    public Option<Init> initFor(string countryCode) =>
      countryCode == targetCountryCode
        ? new Init(this).some()
        : F.none<Init>();

    // If this is not set as string, Unity serializes whole project (it's a bug in CrossPlatformStreamingAssets) (Found 30h later)
    [SerializeField, Help(HelpType.Info, "Path to video file which will be baked into build.")] 
    string _filePath;
    /// <summary>
    /// Wraps the serialized string anew on every read; fileName is the last path component of that
    /// path.
    /// </summary>
    public PathStr filePath => PathStr.a(_filePath);
    public PathStr fileName => filePath.basename;

    [SerializeField] [NotNull] CarBinding _promoCar;
    public CarBinding promoCar => _promoCar;

    [SerializeField, NotNull] LogoUIBinding logo;
    [SerializeField, NotNull] Texture2D offerwallButtonTexture;
    [SerializeField, NotNull] UIClickForwarder carUnlockPromoScreenPrefab;
    [SerializeField, NotNull] UIClickForwarder carUnlockButtonPrefab;

    [SerializeField] Url onClickUrl;
    [SerializeField] Url[] trackersBeforeWatch;
    [SerializeField] Url[] trackersOnWatched;

    // Promotion display to choose GreedyGameCoin and GreedyGameBillboard billboard textures
    [SerializeField, NotNull, NonEmpty] Texture2D[] billboardTextures;

    /// <summary>
    /// A read-only view of the asset that keeps the asset itself, so later edits to the asset show
    /// through it.
    /// </summary>
    public class Init {
      readonly GreedyGamePromotion binding;
      
      public LogoUIBinding logo => binding.logo;
      public Texture2D offerwallButtonTexture => binding.offerwallButtonTexture;
      public CarBinding promoCar => binding.promoCar;
      public UIClickForwarder carUnlockPromoScreenPrefab => binding.carUnlockPromoScreenPrefab;
      public UIClickForwarder carUnlockButtonPrefab => binding.carUnlockButtonPrefab;

      public Url onClickUrl => binding.onClickUrl;
      public IEnumerable<Url> trackersBeforeWatch => binding.trackersBeforeWatch;
      public IEnumerable<Url> trackersOnWatched => binding.trackersOnWatched;

      public PathStr fileName => binding.fileName;
      /// <summary>
      /// Builds a new immutable copy of the array on every access.
      /// </summary>
      public ImmutableList<Texture2D> billboardTextures => binding.billboardTextures.ToImmutableList();

      public Init(GreedyGamePromotion binding) {
        this.binding = binding;
      }
    }
  }

  /// <summary>
  /// A serializable subclass so Unity can store an optional promotion reference in a field.
  /// </summary>
  [Serializable]
  public class UnityOptionGGPromotion : UnityOption<GreedyGamePromotion> {}
}
