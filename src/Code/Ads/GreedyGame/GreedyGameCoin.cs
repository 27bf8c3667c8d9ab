/*
 * Native ad whose textures come from its own static list, kept apart from the billboard's list and
 * empty until something assigns it.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using GreedyGameUnity;
using UnityEngine;

namespace Assets.Code.Ads.GreedyGame {
  public class GreedyGameCoin: GreedyGameNativeAd {
    [NonSerialized]
    public static System.Collections.Immutable.ImmutableList<Texture2D> textures = System.Collections.Immutable.ImmutableList<Texture2D>.Empty;

    public override IList<Texture2D> textureSource { get { return textures; } }
  }
}
