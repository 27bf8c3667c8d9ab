/*
 * ScriptableObject that carries the customization screen prefab and the part groups, with a loader
 * that yields the customizable parts at runtime instead of the editor-only array.
 */
using System.Collections.Immutable;
using Assets.Code.Screens.CarCustomization;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.ResourceReference;
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  public class CarCustomizationPrefabs : ScriptableObject {
    [SerializeField, NotNull] CarCustomizationScreen _screenPrefab;
    public TagPrefab<CarCustomizationScreen> screenPrefab => TagPrefab.a(_screenPrefab);

    [NotNull, NonEmpty] 
    public CarPartGroup[] parts__onlyInEditor;

    public readonly IAssetLoader<CarPartGroup> partsLoader;
    public readonly LazyVal<ImmutableArray<CarPartBinding>> carParts;

    CarCustomizationPrefabs() {
      // Loads a CarPartGroup asset under a fixed name from the generated resources directory.
      partsLoader = new AssetLoader<CarPartGroup>(
        "CustomizableCarParts", generatedResources: BuildPaths.GENERATED_RESOURCES_DIR
      );
      // The lambda is lazy, so the synchronous load runs only when carParts is first read, and its
      // parts are then kept as an immutable array.
      carParts = F.lazy(() =>
        partsLoader.loadSync().parts.ToImmutableArray()
      );
    }
  }
}
