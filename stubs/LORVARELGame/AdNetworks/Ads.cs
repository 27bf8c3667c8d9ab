// Stand-in for the maker's game framework (com.beltelor.LORVARELGame.AdNetworks): ads that never fill, and the offerwall types.
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class LORVARELAds {
    public IRxVal<bool> rewardedAdAvailable { get; } = RxVal.cached(false);
    public readonly IRxVal<Option<AdNetwork>> bannerShowing = RxVal.cached(Option<AdNetwork>.None);
    public readonly Option<LazyVal<LorvarelOfferwall>> offerwall = Option<LazyVal<LorvarelOfferwall>>.None;
    public readonly bool suicided = false;

    static void noFill(string kind, string screen) => UnityEngine.Debug.Log($"[ads] {kind} on {screen}: no fill");

    public Option<RewardedAdResult> showRewarded(string screen) {
      noFill("rewarded", screen);
      return Option<RewardedAdResult>.None;
    }

    public bool showInterstitial(string screen) {
      noFill("interstitial", screen);
      return false;
    }

    public Option<AdNetwork> showBanner(string screen) {
      noFill("banner", screen);
      return Option<AdNetwork>.None;
    }

    public void hideBanner() { }
  }

  public class RewardedAdResult {
    public readonly Future<bool> videoWatched;
    public RewardedAdResult(Future<bool> videoWatched) { this.videoWatched = videoWatched; }
  }

  public static class IncentivizedScreenHelper {
    public static IRxVal<bool> hasIncentivized(IRxVal<Option<LORVARELAds>> adsRx) =>
      adsRx.map(o => o.fold(false, a => a.rewardedAdAvailable.value));
  }

  public class GameEditorLORVARELAds {
    public static readonly GameEditorLORVARELAds instance = new GameEditorLORVARELAds();
  }

  public class AdTargetingData {
    public readonly Option<Gender> gender;
    public readonly Option<Age> age;
    public AdTargetingData(Option<Gender> gender, Option<Age> age) { this.gender = gender; this.age = age; }
  }

  public enum AdNetwork : byte { GreedyGame, Offerwall }

  public static class AdNetwork_ {
    public static readonly Config.Parser<AdNetwork> cfgParser = Config.stringParser.flatMap((path, s) =>
      Enum.TryParse<AdNetwork>(s.Replace("-", ""), true, out var n) ? n.some() : Option<AdNetwork>.None
    );
  }

  public class GameHandledOfferwallFns {
    public readonly AdNetwork network;
    public readonly IRxVal<bool> isReady;
    public readonly Action show;

    public GameHandledOfferwallFns(AdNetwork network, IRxVal<bool> isReady, Action show) {
      this.network = network;
      this.isReady = isReady;
      this.show = show;
    }
  }

  public class SdkHandledOfferwallFns {
    public readonly AdNetwork network;
    public readonly IRxRef<bool> enabled = RxRef.a(false);
    public SdkHandledOfferwallFns(AdNetwork network) { this.network = network; }
    public void setEnabled(bool enabled) => this.enabled.value = enabled;
  }

  public class OfferwallMoreExpensiveThanBanner {
    public readonly bool value;
    public OfferwallMoreExpensiveThanBanner(bool value) { this.value = value; }
  }

  public class LorvarelOfferwall {
    public readonly Either<GameHandledOfferwallFns, SdkHandledOfferwallFns> fns;
    public readonly OfferwallMoreExpensiveThanBanner moreExpensiveThanBanner;

    public LorvarelOfferwall(
      Either<GameHandledOfferwallFns, SdkHandledOfferwallFns> fns, OfferwallMoreExpensiveThanBanner moreExpensiveThanBanner
    ) {
      this.fns = fns;
      this.moreExpensiveThanBanner = moreExpensiveThanBanner;
    }

    public AdNetwork network => fns.fold(g => g.network, s => s.network);
  }

  public class ShowOfferwallScreenOpts {
    public enum BanMode : byte { GameHandled, SDKHandled, Both }
    public readonly Dictionary<AdNetwork, BanMode> bannedAdNetworks;

    public ShowOfferwallScreenOpts(Dictionary<AdNetwork, BanMode> bannedAdNetworks) {
      this.bannedAdNetworks = bannedAdNetworks;
    }

    public bool shouldShowOfferwall(LorvarelOfferwall ow) =>
      !bannedAdNetworks.TryGetValue(ow.network, out var mode)
      || !(mode == BanMode.Both || mode == BanMode.GameHandled && ow.fns.isLeft || mode == BanMode.SDKHandled && ow.fns.isRight);

    public override string ToString() =>
      $"ShowOfferwallScreenOpts({string.Join(", ", bannedAdNetworks.Select(kv => $"{kv.Key}: {kv.Value}"))})";
  }
}
