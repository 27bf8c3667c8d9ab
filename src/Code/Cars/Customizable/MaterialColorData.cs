/*
 * MaterialColorData holds an overlay and multiply colour pair. CarMaterialFactory turns a pair
 * into a sprite material by writing the two colours to _Color and _Color2. It also builds one
 * Spine material from the skeleton shader, and ColorableFragmentsSpine copies that material per
 * atlas page.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = System.Random;

namespace Assets.Code.Cars.Customizable {
  [Serializable]
  public class MaterialColorData {
    [SerializeField] private Color _overlay;
    [SerializeField] private Color _multiply;

    public Color overlay { get { return _overlay; } }
    public Color multiply { get { return _multiply; } }
  }

  public class CarMaterialFactory {
    /// <summary>
    /// Static, so every factory shares the same cache. The key pairs the colour data object with
    /// the sprite shader, so one pair used with two shaders yields two materials.
    /// </summary>
    private static readonly Dictionary<Tpl<MaterialColorData, Shader>, Material> cache =
      new Dictionary<Tpl<MaterialColorData, Shader>, Material>();

    private readonly Shader spriteShader;
    private readonly bool useCache;

    public readonly Material spineMaterial;

    public CarMaterialFactory(Shader spriteShader, Shader spineSkeletonShader, bool useCache = true) {
      this.spriteShader = spriteShader;
      this.useCache = useCache;
      spineMaterial = new Material(spineSkeletonShader);
    }

    /// <summary>
    /// When useCache is false, every call creates a new material and nothing is stored.
    /// </summary>
    public Material getMaterial(MaterialColorData colorData) {
      return useCache
        ? cache.getOrUpdate(F.t(colorData, spriteShader), () => createMaterial(colorData))
        : createMaterial(colorData);
    }

    private Material createMaterial(MaterialColorData colorData) {
      var result = new Material(spriteShader);
      result.SetColor("_Color", colorData.overlay);
      result.SetColor("_Color2", colorData.multiply);

      return result;
    }
  }
}
