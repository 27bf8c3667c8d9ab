/*
 * Wraps parsed advanced settings in a game-specific config that never supplies mini-games
 * settings. The static parser reuses the settings parser and turns each result into a new
 * instance.
 */
using Assets.Code.MiniGames;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Configuration {
  public class AdvancedMotoGameConfig : IImmediateConfig, IGameSpecificConfig {
    public const uint version = 2;
    public static readonly CfgSubVer subversion = new CfgSubVer(1);

    public readonly AdvancedSettings advancedSettings;

    public AdvancedMotoGameConfig(AdvancedSettings advancedSettings) {
      this.advancedSettings = advancedSettings;
    }

    public Option<MiniGamesCfg> miniGames => Option<MiniGamesCfg>.None;

    /// <summary>
    /// The path argument is dropped, so an instance carries only the parsed settings.
    /// </summary>
    public static readonly Config.Parser<AdvancedMotoGameConfig> parser = 
      AdvancedSettings.parser
        .map((path, s) => new AdvancedMotoGameConfig(s));

    public override string ToString() =>
      $"{nameof(AdvancedMotoGameConfig)}[" +
        $"{nameof(advancedSettings)}: {advancedSettings}" +
      "]";
  }
}
