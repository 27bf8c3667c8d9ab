// The game's modal dialog: what a button of it does when pressed.
namespace Assets.Code.Screens.Dialog {
  public partial class ModalDialog {
    public abstract class ButtonAction { }
  }
}
