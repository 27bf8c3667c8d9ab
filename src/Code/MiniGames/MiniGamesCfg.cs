/*
 * Holds mini-games settings: which entry-button layout to show and whether rewarded-video and
 * banner monetization are on. Three optional developer overrides, stored in player prefs, take
 * precedence over any constructor argument, including when the static default is built. The static
 * constructor registers these overrides with the debug console. The extension methods turn the
 * layout into per-location visibility flags.
 */
using com.beltelor.LORVARELLib.Components.DebugConsole;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using JetBrains.Annotations;

namespace Assets.Code.MiniGames {
  public struct MiniGamesCfg {

    public enum MiniGamesButtonType : byte {
      StartScreenSmall,
      StartScreenLarge,
      StartScreenSmallAndWorldSelect,
      StartScreenLargeAndWorldSelect,
      WorldSelectOnly,
    }

    /// <summary>
    /// Stores the enum as a single byte. Reading casts any byte and wraps it in Some without
    /// checking that it names a defined member.
    /// </summary>
    public static class MiniGamesButtonType_ {
      public static readonly ISerializedRW<MiniGamesButtonType> rw =
          SerializedRW.map(SerializedRW.byte_, (byte b) => ((MiniGamesButtonType) b).some(), (a) => (byte) a);
    }

    public readonly MiniGamesButtonType miniGamesButtonType;
    public readonly bool rewardedVideoMonetizationEnabled;
    public readonly bool bannerMonetizationEnabled;
    public bool monetizationEnabled => rewardedVideoMonetizationEnabled ||
                                          bannerMonetizationEnabled;

    /// <summary>
    /// Each key is built from the type and field names, so renaming either one changes the key and
    /// any stored override is no longer read. None means no override.
    /// </summary>
    static readonly PrefVal<Option<MiniGamesButtonType>> devMiniGamesButtonType
                      = PrefVal.player.opt($"dev.{nameof(MiniGamesCfg)}.{nameof(miniGamesButtonType)}",
                                           Option<MiniGamesButtonType>.None,
                                           MiniGamesButtonType_.rw, true);

    static readonly PrefVal<Option<bool>> devRewardedVideoMonetizationEnabled
                      = PrefVal.player.opt($"dev.{nameof(MiniGamesCfg)}.{nameof(rewardedVideoMonetizationEnabled)}",
                                           Option<bool>.None, SerializedRW.boolean, true);

    static readonly PrefVal<Option<bool>> devbannerMonetizationEnabled
                      = PrefVal.player.opt($"dev.{nameof(MiniGamesCfg)}.{nameof(bannerMonetizationEnabled)}",
                                           Option<bool>.None, SerializedRW.boolean, true);

    /// <summary>
    /// The fallbacks apply only when no override is stored. The constructor then reads the same
    /// overrides again, which yields the same values. Static field initializers run before the
    /// static constructor body, so this default exists before the console hooks are added.
    /// </summary>
    public static readonly MiniGamesCfg defaultCfg = new MiniGamesCfg(
        devMiniGamesButtonType.value.getOrElse(MiniGamesButtonType.StartScreenSmallAndWorldSelect),
        devRewardedVideoMonetizationEnabled.value.getOrElse(true),
        devbannerMonetizationEnabled.value.getOrElse(true)
    );

    public MiniGamesCfg(
        MiniGamesButtonType miniGamesButtonType,
        bool rewardedVideoMonetizationEnabled, bool bannerMonetizationEnabled
    ) {
      // An override beats the argument: with a stored override of WorldSelectOnly, passing
      // StartScreenLarge still gives WorldSelectOnly.
      this.miniGamesButtonType = devMiniGamesButtonType.value.getOrElse(miniGamesButtonType);
      this.rewardedVideoMonetizationEnabled = devRewardedVideoMonetizationEnabled.value.getOrElse(rewardedVideoMonetizationEnabled);
      this.bannerMonetizationEnabled = devbannerMonetizationEnabled.value.getOrElse(bannerMonetizationEnabled);
    }

    static MiniGamesCfg() {
      // Registration happens inside the console's show handler rather than when the type loads.
      DConsole.instance.onShow += (dc) => {
        var registrar = dc.registrarFor(nameof(MiniGamesCfg));

        registrar.registerEnum("button type override", devMiniGamesButtonType, EnumUtils.GetValuesWithOption<MiniGamesButtonType>());
        registrar.registerBools("rewarded monetization override", devRewardedVideoMonetizationEnabled);
        registrar.registerBools("banner monetization override", devbannerMonetizationEnabled);
      };
    }
  }

  public static class MiniGamesCfgExts {
    /// <summary>
    /// Each layout enables at most one start-screen button. For example,
    /// StartScreenSmallAndWorldSelect enables the small button and world select, while
    /// WorldSelectOnly enables neither start-screen button.
    /// </summary>
    public static bool showStartScreenSmallButton(this MiniGamesCfg.MiniGamesButtonType miniGamesButtonType) =>
      miniGamesButtonType == MiniGamesCfg.MiniGamesButtonType.StartScreenSmall ||
      miniGamesButtonType == MiniGamesCfg.MiniGamesButtonType.StartScreenSmallAndWorldSelect;

    public static bool showStartScreenLargeButton(this MiniGamesCfg.MiniGamesButtonType miniGamesButtonType) =>
      miniGamesButtonType == MiniGamesCfg.MiniGamesButtonType.StartScreenLarge ||
      miniGamesButtonType == MiniGamesCfg.MiniGamesButtonType.StartScreenLargeAndWorldSelect;

    public static bool showInWorldSelect(this MiniGamesCfg.MiniGamesButtonType miniGamesButtonType) =>
      miniGamesButtonType == MiniGamesCfg.MiniGamesButtonType.StartScreenSmallAndWorldSelect ||
      miniGamesButtonType == MiniGamesCfg.MiniGamesButtonType.StartScreenLargeAndWorldSelect ||
      miniGamesButtonType == MiniGamesCfg.MiniGamesButtonType.WorldSelectOnly;
  }
}
