// Stand-in for the maker's game framework (com.beltelor.LORVARELGame.Configuration): config versions, the framework config and the cross-promotion configs.
using System.Collections.Immutable;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.Configuration {
  public readonly struct CfgVer {
    public readonly string name;
    public CfgVer(string name) { this.name = name; }
    public override string ToString() => $"CfgVer({name})";
  }

  public readonly struct CfgSubVer {
    public readonly uint value;
    public CfgSubVer(uint value) { this.value = value; }
    public override string ToString() => $"CfgSubVer({value})";
  }

  // The framework's own settings from the config server; the game reads none of them.
  public class LORVARELConfig { }

  public class PromoImageUrls {
    public readonly Url thumbnail, main;
    public PromoImageUrls(Url thumbnail, Url main) { this.thumbnail = thumbnail; this.main = main; }
  }

  public class XPromoGridButtonSettings {
    public readonly string name, tagLine, description, bundleIdentifier, iconUrl;
    public readonly Url gameUrl;
    public readonly bool isAd;
    public readonly ImmutableArray<PromoImageUrls> promoImageUrls;
    public readonly ImmutableArray<Url> trackingIconView, trackingIconClick;
    public readonly Option<ImmutableList<string>> countryWhitelist, appWhitelist;

    public XPromoGridButtonSettings(
      string name, string tagLine, string description, string bundleIdentifier, string iconUrl, Url gameUrl,
      bool isAd, ImmutableArray<PromoImageUrls> promoImageUrls, ImmutableArray<Url> trackingIconView,
      ImmutableArray<Url> trackingIconClick, Option<ImmutableList<string>> countryWhitelist,
      Option<ImmutableList<string>> appWhitelist
    ) {
      this.name = name; this.tagLine = tagLine; this.description = description;
      this.bundleIdentifier = bundleIdentifier; this.iconUrl = iconUrl; this.gameUrl = gameUrl; this.isAd = isAd;
      this.promoImageUrls = promoImageUrls; this.trackingIconView = trackingIconView;
      this.trackingIconClick = trackingIconClick; this.countryWhitelist = countryWhitelist;
      this.appWhitelist = appWhitelist;
    }
  }

  public class TLPXPromoSharedConfig {
    public readonly Url baseUrl;
    public TLPXPromoSharedConfig(Url baseUrl) { this.baseUrl = baseUrl; }
  }

  public class TLPXPromoConfig {
    public readonly ImmutableArray<XPromoGridButtonSettings> apps;
    public readonly TLPXPromoSharedConfig shared;

    public TLPXPromoConfig(ImmutableArray<XPromoGridButtonSettings> apps, TLPXPromoSharedConfig shared) {
      this.apps = apps;
      this.shared = shared;
    }
  }

  public class XPromoGridButtonStatefulSettings {
    public readonly XPromoGridButtonSettings gridButtonSettings;
    public readonly IRxRef<bool> isNew;
    public readonly bool isInstalled;

    public XPromoGridButtonStatefulSettings(XPromoGridButtonSettings settings, bool isNew, bool isInstalled) {
      gridButtonSettings = settings;
      this.isNew = RxRef.a(isNew);
      this.isInstalled = isInstalled;
    }
  }
}
