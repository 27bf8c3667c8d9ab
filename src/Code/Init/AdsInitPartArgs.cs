/*
 * Bundles the inputs of the ads start-up step into one immutable object: offerwall button
 * positions, the delayed-init subsystem that yields the ads object, analytics, common game config
 * and an optional GreedyGame promotion init. Every field is readonly and is set once in the
 * constructor.
 */
using System;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Configuration;
using Assets.Code.Models;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;
using Type = System.Type;
using GreedyGamePromotionInit = Assets.Code.Ads.GreedyGame.GreedyGamePromotion.Init;

namespace Assets.Code.Init {
  public class AdsInitPartArgs {
    public readonly OfferwallButtonPositions offerwall;
    public readonly IDelayedInitSubsystem<LORVARELAds> subsystem;
    public readonly LORVARELAnalytics analytics;
    public readonly GameConfigCommon gameConfig;
    public readonly Option<GreedyGamePromotionInit> ggPromotion;

    /// <summary>
    /// Callers may leave out ggPromotion, in which case it takes
    /// default(Option&lt;GreedyGamePromotionInit&gt;).
    /// </summary>
    public AdsInitPartArgs(
      OfferwallButtonPositions offerwall,
      IDelayedInitSubsystem<LORVARELAds> subsystem, LORVARELAnalytics analytics, GameConfigCommon gameConfig,
      Option<GreedyGamePromotionInit> ggPromotion = default
    ) {
      this.offerwall = offerwall;
      this.subsystem = subsystem;
      this.analytics = analytics;
      this.gameConfig = gameConfig;
      this.ggPromotion = ggPromotion;
    }
  }

}
