// The game's init stages, reported one after another while the game starts.
namespace Assets.Code.Init {
  public enum InitStageName : byte { MiscInit, InitLORVARELGame, ModelsInit, LORVARELAdsInit }
}
