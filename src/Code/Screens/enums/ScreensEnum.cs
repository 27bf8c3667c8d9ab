// The game's screens by kind, with the names that analytics and configs use for them.
using System;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Screens.enums {
  public enum ScreensEnum {
    Loading, Start, WorldSelect, WorldUnlock, CarSelect, CarUnlock, CarCustomization, LevelSelect, Play,
    LevelFinished, FinishedAllLevels, NoAds, ParentalGate, Settings, About, MoreGames, Shop, BuyCoins,
    BuyBox, Lottery, DailyReward, MiniGames, MiniGameBalloonPopping, MiniGameColoring,
    MiniGameColoringBook, MiniGameMatchShapes, MiniGameMemory, MiniGamePuzzle, PuzzleSolve, PonyCustomize
  }

  public static class ScreensEnumExts {
    /// <summary>
    /// Returns the member name exactly as declared, for example "WorldSelect" for
    /// ScreensEnum.WorldSelect.
    /// </summary>
    public static string str(this ScreensEnum screen) => screen.ToString();

    /// <summary>
    /// Matching ignores case, so "worldselect" gives WorldSelect. The int check rejects numeric
    /// text such as "3", which Enum.TryParse would otherwise accept. Any other unknown text gives
    /// None.
    /// </summary>
    public static Option<ScreensEnum> parseScreensEnum(this string name) =>
      Enum.TryParse(name, true, out ScreensEnum screen) && !int.TryParse(name, out _)
        ? F.some(screen) : Option<ScreensEnum>.None;
  }
}
