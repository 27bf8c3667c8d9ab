/*
 * A single-instance Settings click event; the private constructor keeps instance as the only
 * object.
 */
namespace Assets.Code.Screens.Events {
  public class ScreenEventSettingsButtonClick : ScreenEventSimpleButtonClicked {
    ScreenEventSettingsButtonClick() {}
    public static readonly ScreenEventSettingsButtonClick instance = new ScreenEventSettingsButtonClick();
  }
}
