/*
 * Holds banner, offerwall and start-screen switches with per-screen options, plus a separate
 * GeneralGameSettingsKids struct with two world-unlock fields. BanModeExts checks whether a ban
 * mode covers a given offerwall kind. Game-handled functions sit on the Left of the Either and
 * SDK-handled ones on the Right.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELGame.AdNetworks;

namespace Assets.Code.Configuration {
  public static class BanModeExts {
    /// <summary>
    /// &amp;&amp; binds tighter than ||, so each mode is checked against its own side. Both matches
    /// either side, GameHandled matches only a Left value, SDKHandled matches only a Right value,
    /// and any other mode gives false.
    /// </summary>
    public static bool matches(this ShowOfferwallScreenOpts.BanMode mode, Either<GameHandledOfferwallFns, SdkHandledOfferwallFns> e) {
      return
        mode == ShowOfferwallScreenOpts.BanMode.Both ||
        mode == ShowOfferwallScreenOpts.BanMode.GameHandled && e.isLeft ||
        mode == ShowOfferwallScreenOpts.BanMode.SDKHandled && e.isRight;
    }
  }
  
  public struct GeneralGameSettings {
    public readonly bool alwaysRefreshBanner;
    public readonly bool startScreenMoreGamesEnabled;
    public readonly bool startScreenRateUsEnabled;
    public readonly ImmutableHashSet<ScreensEnum> showBannerScreens;
    /// <summary>
    /// The field is readonly but the Dictionary is not, so copies of this struct share one mutable
    /// map, and a change made through any copy shows in all of them.
    /// </summary>
    public readonly Dictionary<ScreensEnum, ShowOfferwallScreenOpts> showOfferwallScreens;

    public GeneralGameSettings(
      bool alwaysRefreshBanner, 
      ImmutableHashSet<ScreensEnum> showBannerScreens,
      Dictionary<ScreensEnum, ShowOfferwallScreenOpts> showOfferwallScreens,
      bool startScreenMoreGamesEnabled,
      bool startScreenRateUsEnabled
    ) {
      this.alwaysRefreshBanner = alwaysRefreshBanner;
      this.showBannerScreens = showBannerScreens;
      this.showOfferwallScreens = showOfferwallScreens;
      this.startScreenMoreGamesEnabled = startScreenMoreGamesEnabled;
      this.startScreenRateUsEnabled = startScreenRateUsEnabled;
    }

    public override string ToString() {
      return $"{GetType().Name}[{nameof(alwaysRefreshBanner)}: {alwaysRefreshBanner}, {nameof(showBannerScreens)}: {showBannerScreens.mkStringEnum()}, {nameof(showOfferwallScreens)}: {showOfferwallScreens.mkStringEnum()}, {nameof(startScreenMoreGamesEnabled)}: {startScreenMoreGamesEnabled}, {nameof(startScreenRateUsEnabled)}: {startScreenRateUsEnabled}, ]";
    }
  }
  
  public struct GeneralGameSettingsKids {
    public readonly float worldUnlockDuration;
    public readonly bool dayUnlocks;

    public GeneralGameSettingsKids(
      float worldUnlockDuration,
      bool dayUnlocks
    ) {
      this.worldUnlockDuration = worldUnlockDuration;
      this.dayUnlocks = dayUnlocks;
    }

    public override string ToString() {
      return $"{GetType().Name}[{nameof(worldUnlockDuration)}: {worldUnlockDuration}, {nameof(dayUnlocks)}: {dayUnlocks}, ]";
    }
  }
}
