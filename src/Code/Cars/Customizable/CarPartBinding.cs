/*
 * Car part bindings are ScriptableObjects identified by a serialized Guid. Each carries a coin
 * price multiplier, an optional UI override, and a colour set built from palettes plus extra
 * colours. Sprites for a part and for its UI override come through asset loaders keyed by the Guid
 * string, and each loader is created lazily on first use. CarPartBindingWithColor pairs a binding
 * with an optional colour as a value type with field-wise equality, and turns the pair into a part
 * model through a cache.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Configuration;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.ResourceReference;
using com.beltelor.LORVARELLib.unity_serialization;
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.Cars.Customizable {
  public static class CarPartBindingWithColor {
    /// <summary>
    /// Factory method, so the generic argument is inferred from the binding instead of being
    /// written out.
    /// </summary>
    public static CarPartBindingWithColor<Binding> a<Binding>(Binding binding, Option<ColorData> colorOpt) 
    where Binding : CarPartBinding => 
      new CarPartBindingWithColor<Binding>(binding, colorOpt);
  }
  public struct CarPartBindingWithColor<Binding> : IEquatable<CarPartBindingWithColor<Binding>> 
    where Binding : CarPartBinding {
    public readonly Binding binding;
    public readonly Option<ColorData> colorOpt;

    public CarPartBindingWithColor(Binding binding, Option<ColorData> colorOpt) {
      this.binding = binding;
      this.colorOpt = colorOpt;
    }
    /// <summary>
    /// Goes through CarPartModel.cached with this pair and the unlock config rather than
    /// constructing a model directly.
    /// </summary>
    public CarPartModel<Binding> createModel(PartUnlocksForAllCarsCfg unlockCfg) => 
      CarPartModel<Binding>.cached(this, unlockCfg);
    
    public override string ToString() => $"CarPartBindingWithColor(binding: {binding}, colorOpt: {colorOpt})";

    public bool Equals(CarPartBindingWithColor<Binding> other) =>
      binding.Equals(other.binding) && colorOpt.Equals(other.colorOpt);

    public override bool Equals(object obj) {
      if (obj == null) return false;
      // Boxed values of any other type, including pairs with a different Binding argument, compare
      // unequal.
      return obj is CarPartBindingWithColor<Binding> && Equals((CarPartBindingWithColor<Binding>) obj);
    }

    public override int GetHashCode() {
      unchecked {
        // The cast to UnityEngine.Object makes the null check use Unity's overloaded equality, so
        // a destroyed binding also hashes to 0.
        var hashCode = (UnityEngine.Object) binding == null ? 0 : binding.GetHashCode();
        // Usual 397-multiplier hash combine; unchecked lets the product wrap instead of throwing
        // on overflow.
        hashCode = (hashCode * 397) ^ colorOpt.GetHashCode();
        return hashCode;
      }
    }

    public static bool operator ==(CarPartBindingWithColor<Binding> left, CarPartBindingWithColor<Binding> right) => 
      left.Equals(right);
    public static bool operator !=(CarPartBindingWithColor<Binding> left, CarPartBindingWithColor<Binding> right) => 
      !left.Equals(right);
  }
  
  public abstract class CarPartBinding : ScriptableObject {
    /// <summary>
    /// Raw bytes of the part's Guid; guid builds a new Guid from them on every read, which needs
    /// exactly 16 bytes.
    /// </summary>
    [SerializeField, HideInInspector, NotNull, UniqueGuid] byte[] _guid;
    [AdvancedInspector.Inspect, UsedImplicitly] public Guid guid => new Guid(_guid);
    
    public abstract CarPartType type { get; }

    /// <summary>
    /// Price multiplier when purchasing part with coins
    /// </summary>
    [SerializeField, FormerlySerializedAs("_basePriceMultiplier")]
    [AdvancedInspector.Help(AdvancedInspector.HelpType.Information, "Price multiplier when purchasing part with coins")]
    float _coinPriceMultiplier = 1.0f;
    public float coinPriceMultiplier => _coinPriceMultiplier;

    [Serializable]
    public class UIOverrideData {
      [SerializeField, HideInInspector] byte[] _guid;
      [AdvancedInspector.Inspect, UsedImplicitly] public Guid guid => new Guid(_guid);
      
      public IAssetLoader<CarPartSpritesUIOverride> loader => lazyLoader.strict;
      readonly LazyVal<IAssetLoader<CarPartSpritesUIOverride>> lazyLoader;

      /// <summary>
      /// The Guid is read inside the lazy block, at the first request for loader, and not here,
      /// where Unity has not yet filled the serialized fields.
      /// </summary>
      UIOverrideData() {
        lazyLoader = F.lazy(() => {
          var guid = new Guid(_guid);
          return new AssetLoader<CarPartSpritesUIOverrideReference>(
            guid.ToString(), folder: "CarPartsUIOverride", 
            generatedResources: BuildPaths.GENERATED_RESOURCES_DIR / "CarPartsUIOverride"
          ).map(a => a.reference);
        });
      }
    }

    [Serializable] class UnityOptionUIOverrideData : UnityOption<UIOverrideData> { }
    [SerializeField, NotNull] UnityOptionUIOverrideData _uiOverride;
    public Option<UIOverrideData> uiOverride => _uiOverride;

    [SerializeField, NotNull] ColorPalette[] _colorPalettes = F.emptyArray<ColorPalette>();
    [SerializeField, NotNull] ColorData[] _additionalColors = F.emptyArray<ColorData>();
    /// <summary>
    /// Builds a new list on every read: the colours of each palette in order, then the additional
    /// colours, with duplicates kept; palettes of 3 and 2 colours plus 1 extra give 6 entries.
    /// </summary>
    public System.Collections.Immutable.ImmutableList<ColorData> allColors => 
      _colorPalettes.SelectMany(a => a.colors.a)
       .Concat(_additionalColors)
       .ToImmutableList();

    /// <summary>
    /// Same lazy pattern as UIOverrideData: the loader for the CarParts folder, keyed by the guid
    /// string, is built only when partLoader is first read.
    /// </summary>
    protected CarPartBinding() {
      partLoaderLazy = F.lazy(() => 
        new AssetLoader<CarPartSpritesReference>(
          guid.ToString(),
          folder: "CarParts",
          generatedResources: BuildPaths.GENERATED_RESOURCES_DIR / "CarParts"
        ).map(a => a.reference)
      );
    }

    readonly LazyVal<IAssetLoader<CarPartSprites>> partLoaderLazy;
    /// <summary>
    /// Forces the lazy value, so repeated reads return the loader built on the first one.
    /// </summary>
    public IAssetLoader<CarPartSprites> partLoader => partLoaderLazy.strict;
  }
}
