// Stand-in for the maker's game framework (com.beltelor.LORVARELGame.Analytics): the framework's own analytics events.
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Analytics {
  public abstract class AE_Params : IFlurryEvent {
    readonly IDictionary<string, string> ps = new Dictionary<string, string>();
    public string eventName { get; }

    protected AE_Params(string eventName, params object[] keyValues) {
      this.eventName = eventName;
      for (var i = 0; i + 1 < keyValues.Length; i += 2) ps[(string) keyValues[i]] = $"{keyValues[i + 1]}";
    }

    public IDictionary<string, string> flurryParams() => ps;
  }

  public class AE_Generic : AE_Params {
    public enum Kind : byte {
      GeoLocationFailed, HomePageUnsubbedInAppSubscriptionTapped, HomePageUnsubbedLogoTapped,
      HomePageUnsubbedParentalGateTapped, HomePageUnsubbedResumePayPopupViewed
    }
    public readonly Kind kind;
    public AE_Generic(Kind kind) : base("generic", "kind", kind) { this.kind = kind; }
  }

  public class AE_ScreenView : AE_Params {
    public AE_ScreenView(string screenName) : base("screen_view", "screen", screenName) { }
  }

  public class AE_XPromo_ListingOpened : AE_Params {
    public enum Kind : byte { BUTTON, List }
    public AE_XPromo_ListingOpened(string screen, Kind kind) : base("xpromo_listing_opened", "screen", screen, "kind", kind) { }
  }

  public class AE_XPromo_Game : AE_Params {
    public enum Kind : byte { Open, Download }
    public AE_XPromo_Game(Kind kind, string bundleId) : base("xpromo_game", "kind", kind, "bundle_id", bundleId) { }
  }

  public class AE_LORVARELAds_IncentivizedButtonRender : AE_Params {
    public AE_LORVARELAds_IncentivizedButtonRender(bool hasIncentivized, string screen)
      : base("incentivized_button_render", "has_ad", hasIncentivized, "screen", screen) { }
  }

  public class AE_Retention : AE_Params {
    public AE_Retention(DateTime firstBootup, Option<DateTime> lastBootup)
      : base("retention", "first_bootup", firstBootup, "last_bootup", lastBootup) { }
  }

  public class AE_Bootup : AE_Params {
    public AE_Bootup(Option<LastSessionData> lastSession, Option<Age> age, Option<Gender> gender)
      : base("bootup", "last_session", lastSession, "age", age, "gender", gender) { }
  }
}
