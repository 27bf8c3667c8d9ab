/*
 * A single-instance About click event; the private constructor keeps instance as the only object.
 */
namespace Assets.Code.Screens.Events {
  public class ScreenEventAboutButtonClick : ScreenEventSimpleButtonClicked {
    ScreenEventAboutButtonClick() {}
    public static readonly ScreenEventAboutButtonClick instance = new ScreenEventAboutButtonClick();
  }
}
