/*
 * A ScriptableObject describes one car: its title, unique identifier, sprites and mini-game flag,
 * all set in the inspector. A lazily built asset loader finds the car's assets by its identifier.
 * A validation pass reports an empty or untrimmed title or identifier.
 */
using System.Collections.Generic;
using Assets.Code.Cars.assets;
using com.beltelor.ObroVia;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.ResourceReference;
using com.beltelor.LORVARELLib.Utilities;
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars
{
  public class CarBinding : ScriptableObject, OnObjectValidate
  {
    [SerializeField, NotNull] private string _title;
    [SerializeField, NotNull, UniqueValue("Car identifier")]
    private string _uniqueIdentifier;
    [SerializeField, NotNull] private CarSprites _sprites;
    [SerializeField] private bool _supportsMiniGames = true;

    public bool supportsMiniGames => _supportsMiniGames;
    public string title => _title;
    public string uniqueIdentifier => _uniqueIdentifier;

    [HideInInspector]
    public readonly LazyVal<IAssetLoader<CarAssetsSO>> assetLoader;

    /// <summary>
    /// The loader is built on first access, not here, so it reads _uniqueIdentifier after Unity has
    /// deserialized the asset; a ScriptableObject constructor runs before its serialized fields are
    /// filled.
    /// </summary>
    protected CarBinding() {
      assetLoader =
        F.lazy((System.Fn<IAssetLoader<CarAssetsSO>>) (() =>
          new AssetLoader<CarAssetsReference>(
            _uniqueIdentifier, 
            "CarAssets", 
            BuildPaths.GENERATED_RESOURCES_DIR / "CarAssets"
          ).map(a => a.reference)
         )
        );
    }

    /// <summary>
    /// Yields at most one error per field. The else-if means an empty value is reported only as
    /// empty, not also as needing trimming. Valid values yield nothing.
    /// </summary>
    public IEnumerable<ErrorMsg> onObjectValidate([NotNull] Object containingComponent) {
      if (_title.isNullOrEmpty()) yield return new ErrorMsg($"{nameof(_title)} is null or empty", this);
      else if (_title.isTrimmable()) yield return new ErrorMsg($"{nameof(_title)} ({_title}) needs trimming!", this);

      if (_uniqueIdentifier.isNullOrEmpty()) yield return new ErrorMsg($"{nameof(_uniqueIdentifier)} is null or empty", this);
      else if (_uniqueIdentifier.isTrimmable()) yield return new ErrorMsg($"{nameof(_uniqueIdentifier)} ({_uniqueIdentifier}) needs trimming!", this);

    }
    public CarSprites sprites => _sprites;
  }
}
