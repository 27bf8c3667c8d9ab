using System;
using System.Collections.Generic;
using com.tinylabproductions.TLPLib.Extensions;
using com.tinylabproductions.TLPLib.Functional;
using com.tinylabproductions.TLPLib.Reactive;
using GreedyGameUnity;
using UnityEngine;

namespace Assets.Code.Ads.GreedyGame {
  public class GreedyGameCoin: GreedyGameNativeAd {
    [NonSerialized]
    public static System.Collections.Immutable.ImmutableList<Texture2D> textures = System.Collections.Immutable.ImmutableList<Texture2D>.Empty;

    public override IList<Texture2D> textureSource { get { return textures; } }
  }
}
