// The game's generated build information: what the build was made for.
using com.beltelor.LORVARELGame.Purchases;
using com.beltelor.LORVARELLib.Functional;

public static class GeneratedBuildInfo {
  public const string bundleIdentifier = "com.beltelor.game", productShortName = "game", emptyScene = "Empty";
  public const bool buildTargetAndroid = false;
  public static readonly Option<string> ci = Option<string>.None, customCrunchyUrl = Option<string>.None,
    gameVariantName = Option<string>.None, moreGamesUrl = Option<string>.None;
  public static readonly Option<IAP.Store> iapStore = F.some(new IAP.Store(IAP.StoreKind.Android));
}

// Which game of the family the build is; the player program may set it before the game starts.
public enum GameFlavor { FKR, Pony, Advanced, ZombieMoto }

public static class FKRsGeneratedBuildInfo {
  public static GameFlavor flavor { get; set; } = GameFlavor.FKR;
}

// The app parts the build holds.
public static class Parts {
  public const bool tlpgame_ads = true;
}
