/*
 * Recolours a Spine skeleton with two-colour tinting. Start switches the renderer into two-colour
 * mode. setColors waits one frame, then does three things in order. It tints the listed primary
 * and secondary slots with their colour pairs. It resets every other slot to a clear overlay with
 * white multiply. It then replaces each atlas page material with a copy of the factory's Spine
 * material that keeps the page texture. Finally it forces a renderer update so the result shows at
 * once.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Cars.assets;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using Code.Extensions;
using JetBrains.Annotations;
using Assets.Code.Spine;
using Debug = UnityEngine.Debug;
using Spine.Unity;
using Spine;
using AdvancedInspector;
using UnityEngine;

namespace Assets.Code.Cars.Customizable {
  /// <summary>
  /// With ExecuteInEditMode, Start also runs in the editor, so two-colour mode is set while editing
  /// as well as in play.
  /// </summary>
  [ExecuteInEditMode]
  public class ColorableFragmentsSpine : MonoBehaviour, 
    IMB_Start {
    #region Unity fields

    // Serializable struct
    [Serializable] public struct SpineFragment {
      /// <summary>
      /// Matched by name against each slot's data name when deciding which slots keep their
      /// assigned colours.
      /// </summary>
      [SpineSlot] public string targetSlot;
    }

    [SerializeField, NotNull] SkeletonRenderer skeletonRenderer;

    [SerializeField, Expandable(AlwaysExpanded = true)] SpineFragment[] primaryColorFragments;
    [SerializeField, Expandable(AlwaysExpanded = true)] SpineFragment[] secondaryColorFragments;

    #endregion

    public SpineFragment[] primaryColorFragments_ {
      get { return primaryColorFragments; }
    }
    public SpineFragment[] secondaryColorFragments_ {
      get { return secondaryColorFragments; }
    }

    public void Start() {
        Spine2ColorHelper.set2ColorsMode(skeletonRenderer);
    }

    /// <summary>
    /// All work is deferred one frame through ASync.NextFrame. Every call instantiates one new
    /// material per distinct atlas page material.
    /// </summary>
    public void setColors(MaterialColorData primaryColor, MaterialColorData secondaryColor, CarMaterialFactory materialFactory) {
      ASync.NextFrame(() => {
        // Colorize fragments
        setColorToFragments(primaryColor, primaryColorFragments);
        setColorToFragments(secondaryColor, secondaryColorFragments);

        // Others not referenced (Some parts look strange because of default white color)
        var allFragments = primaryColorFragments.Concat(secondaryColorFragments);
        // A slot listed in either array is skipped here, so only unlisted slots are reset to clear
        // overlay and white multiply.
        setDefaultColorlToUncoloredSprites(allFragments);

        // Apply all new materials: Each existing material gets its own copy of the real material
        // but keeps the texture
        var allInstances = skeletonRenderer.skeletonDataAsset.atlasAssets.SelectMany(atlas => {
          // Each page's rendererObject is cast to Material, and Distinct keeps one entry when
          // several pages share a material, so the override keys stay unique.
          return atlas.GetAtlas().pages.Select(page => (Material) page.rendererObject);
        }).Distinct();

        // Cleared before refilling, so overrides from an earlier setColors call do not remain next
        // to the new ones.
        foreach (var oldMaterial in skeletonRenderer.CustomMaterialOverride.Values) Destroy(oldMaterial);
        skeletonRenderer.CustomMaterialOverride.Clear();
        skeletonRenderer.CustomMaterialOverride.addAll(allInstances.Select(originalMaterial => {
          var newMaterial = Instantiate(materialFactory.spineMaterial);
          newMaterial.mainTexture = originalMaterial.mainTexture;
          return new KeyValuePair<Material, Material>(originalMaterial, newMaterial);
        }));

        // Calling LateUpdate directly rebuilds the skeleton mesh with the new slot colours and
        // overrides without waiting for the renderer's own update.
        skeletonRenderer.LateUpdate ();
      });
    }

    private void setColorToFragments(MaterialColorData colorData, SpineFragment[] fragments) {
      foreach (var fragment in fragments) {
        var skeleton = skeletonRenderer.skeleton;
        // If the skeleton has not been built yet, the method returns at the first fragment and no
        // slot is coloured.
        if (skeleton == null) return;
        var slot = skeleton.FindSlot(fragment.targetSlot);
        colorSlot(slot, colorData.overlay, colorData.multiply);
      }
    }

    private void setDefaultColorlToUncoloredSprites(IEnumerable<SpineFragment> coloredFragments) {
      // Slot names are collected once so each skeleton slot is checked with a single Contains by
      // name.
      var colored = coloredFragments.Select(a => a.targetSlot).ToImmutableArray();

      var skeleton = skeletonRenderer.skeleton;
      if (skeleton == null) return;
      foreach (var slot in skeleton.slots) {
        // Don't overwritte the desired Spine Slot
        if (colored.Contains(slot.data.name)) continue;
        // Set new Color to all other/remaining Slots 
        colorSlot(slot, Color.clear, Color.white);
      }
    }

    /// <summary>
    /// The overlay goes in as the first colour and the multiply as the second colour of the slot's
    /// two-colour tint.
    /// </summary>
    private static void colorSlot(Slot slot, Color overlay, Color multiply) {
      slot.Set2Colors(overlay, multiply);
    }
  }
}
