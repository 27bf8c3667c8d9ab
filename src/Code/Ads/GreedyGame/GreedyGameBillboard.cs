/*
 * Displays a native ad texture taken from a static list shared by all billboards. When no texture
 * is available, a serialized mode decides whether to run the base handling or keep the object's
 * current texture.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using GreedyGameUnity;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Ads.GreedyGame {
  public class GreedyGameBillboard : GreedyGameNativeAd {
    [NonSerialized]
    public static ImmutableList<Texture2D> textures = ImmutableList<Texture2D>.Empty;

    public override IList<Texture2D> textureSource { get { return textures; } }

    [SerializeField] NoFillMode noFillMode;

    /** What to do when no ad is available. */
    public enum NoFillMode {
      DisableGameObject,
      LeaveDefaultTexture
    }

    /// <summary>
    /// Only DisableGameObject defers to the base handling. LeaveDefaultTexture changes nothing and
    /// only logs, and only when logging is on.
    /// </summary>
    protected override void onNoTexture() {
      if (noFillMode == NoFillMode.DisableGameObject) base.onNoTexture();
      else if (shouldLog) log("No texture, leaving default for game object");
    }
  }
}
