// The game's config part that only one flavor of the game reads, and the experiments the config can run.
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Configuration {
  public interface IGameSpecificConfig {
    Option<MiniGames.MiniGamesCfg> miniGames { get; }
  }

  public enum ABTestCapability {
    FPS, RewardedAdRequiredToWinACar, SubscriptionCountdownTime, SubscriptionPitchText, MiniGamesButton,
    MiniGamesMonetization, SubscriptionKeyMovementType, FallbackBanners, CarCustomization
  }
}
