/*
 * Swaps the material behind Region and Mesh attachments for one derived from a prototype while
 * keeping the atlas page texture. The first region seen for each attachment is remembered, so
 * later calls convert from that original and not from a region that was already replaced.
 */
using System.Collections.Generic;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using Spine;

namespace Assets.Code.Spine {
  public class SpineAttachmentMaterial {
    static readonly MaterialCache<int> matCache = new MaterialCache<int>((mat, _) => { });
    static readonly Dictionary<Attachment, AtlasRegion>
      originalAttachmentRegions = new Dictionary<Attachment, AtlasRegion>();

    /// Replaces the atlas region of original attachment with another one, using the material prototype.
    public static void attachmentUpdateMaterial(Attachment attachment, Material materialPrototype) {
      // The region is recorded only the first time, even when it is null, so a later call with
      // another prototype still starts from the original atlas page.
      if (!originalAttachmentRegions.ContainsKey(attachment)) {
        originalAttachmentRegions.Add(attachment, attachmentGetAtlasRegion(attachment));
      }

      var region = originalAttachmentRegions[attachment];

      if (region == null) return;
      attachmentSetAtlasRegion(attachment, convertRegion(region, materialPrototype));
    }

    public static AtlasRegion convertRegion(
      AtlasRegion originalRegion, Material materialPrototype
    ) {
      var m = convertMaterial((Material) originalRegion.page.rendererObject, materialPrototype);
      // Only the page's rendererObject is set on the new region and page.
      return new AtlasRegion {page = new AtlasPage {rendererObject = m}};
    }

    public static Material convertMaterial(Material originalMaterial, Material materialPrototype) {
      // The original's instance id is the key for the matCache request, and the material that
      // comes back then gets the original's main texture.
      var originalMatId = originalMaterial.GetInstanceID();
      Material clone = matCache.add(materialPrototype, originalMatId);
      clone.mainTexture = originalMaterial.mainTexture;
      return clone;
    }

    static AtlasRegion attachmentGetAtlasRegion(Attachment attachment) {
      if (attachment == null) return null;

      switch (attachment) {
        case RegionAttachment ra:
          return (AtlasRegion) ra.RendererObject;
        case MeshAttachment ma:
          return (AtlasRegion) ma.RendererObject;
        // Other attachment kinds give null, so attachmentUpdateMaterial leaves them untouched.
        default:
          return null;
      }
    }

    static void attachmentSetAtlasRegion(Attachment attachment, AtlasRegion region) {
      if (attachment == null) return;

      switch (attachment) {
        case RegionAttachment ra:
          ra.RendererObject = region;
          break;
        case MeshAttachment ma:
          ma.RendererObject = region;
          break;
      }
    }
  }
}
