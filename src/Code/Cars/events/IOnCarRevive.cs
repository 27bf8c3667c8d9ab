// The game's car components told when the car is revived.
namespace Assets.Code.Cars.events {
  public interface IOnCarRevive { void onRevive(); }
}
