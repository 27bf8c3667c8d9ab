// The game's mascot animation triggers, by the names MascotTriggers2 reads.
namespace Assets.Code.Screens.enums {
  public enum MascotTriggers { eyes, jump, sad, scale, talk }
}
