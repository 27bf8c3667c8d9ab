// The game's dialog prefab: a text, an optional input, two buttons and a close button over an overlay.
using Assets.Code.Screens.Dialog;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.UI;
using ButtonAction = Assets.Code.Screens.Dialog.ModalDialog.ButtonAction;

namespace Assets.Code.Screens {
  /// <summary>
  /// Sets up one shared prefab for each kind of dialog and turns its button clicks into a stream of
  /// the actions they stand for.
  /// </summary>
  public class DialogBinding : MonoBehaviour {
    [SerializeField] Text _text, _button1Text, _button2Text;
    [SerializeField] InputField _input;
    [SerializeField] UIClickForwarder _button1, _button2, _close;
    [SerializeField] Image _button1Image, _button2Image, _overlay;
    [SerializeField] Color _green = new Color(0.3f, 0.8f, 0.3f), _orange = new Color(1f, 0.6f, 0.1f);
    [SerializeField] float _animationDuration = 0.3f;

    public Image overlay => _overlay;
    public float animationDuration => _animationDuration;

    /// <summary>
    /// Always turns the overlay on; setupForFloatingWindow turns it back off afterwards.
    /// </summary>
    void show(string text, bool withInput, bool showClose) {
      gameObject.SetActive(true);
      _overlay.gameObject.SetActive(true);
      _text.text = text;
      _input.gameObject.SetActive(withInput);
      _close.gameObject.SetActive(showClose);
    }

    Color color(ModalDialog.ButtonColor c) => c == ModalDialog.ButtonColor.GREEN ? _green : _orange;

    /// <summary>
    /// Label and colour are set only when data exists, so a hidden button keeps the ones from its
    /// last use.
    /// </summary>
    void setButton(UIClickForwarder button, Text label, Image image, Option<ModalDialog.ButtonCommonData> data) {
      button.gameObject.SetActive(data.isSome);
      foreach (var d in data) {
        label.text = d.text;
        image.color = color(d.color);
      }
    }

    /// <summary>
    /// Leaves only the text: no overlay, input, close button or buttons.
    /// </summary>
    public void setupForFloatingWindow(string text) {
      show(text, false, false);
      _overlay.gameObject.SetActive(false);
      _button1.gameObject.SetActive(false);
      _button2.gameObject.SetActive(false);
    }

    public IObservable<ButtonAction> setupForModalDialog(
      string text, These<ModalDialog.ButtonData, ModalDialog.ButtonData> buttons, bool showClose, ButtonAction closeAction
    ) {
      show(text, false, showClose);
      // Either side of These may be empty; each empty side hides its button.
      var b1 = buttons.thisValue;
      var b2 = buttons.thatValue;
      setButton(_button1, _button1Text, _button1Image, b1.map(b => b.common));
      setButton(_button2, _button2Text, _button2Image, b2.map(b => b.common));
      // The .get runs only on a click, and a button is active only when its data exists; the close
      // button gives the caller's closeAction.
      return _button1.onClick.map(_ => b1.get.action)
        .join(_button2.onClick.map(_ => b2.get.action))
        .join(_close.onClick.map(_ => closeAction));
    }

    public IObservable<ButtonAction> setupForModalInputDialog(
      string text, string placeholderText, These<ModalInputDialog.ButtonData, ModalInputDialog.ButtonData> buttons,
      bool showClose, ButtonAction closeAction
    ) {
      show(text, true, showClose);
      // Clears text left over from a previous use.
      _input.text = "";
      // The placeholder gets the text only when it is a Text component.
      if (_input.placeholder is Text placeholder) placeholder.text = placeholderText;
      var b1 = buttons.thisValue;
      var b2 = buttons.thatValue;
      setButton(_button1, _button1Text, _button1Image, b1.map(b => b.common));
      setButton(_button2, _button2Text, _button2Image, b2.map(b => b.common));
      // Each action receives the input's text at the moment of the click.
      return _button1.onClick.map(_ => b1.get.action(_input.text))
        .join(_button2.onClick.map(_ => b2.get.action(_input.text)))
        .join(_close.onClick.map(_ => closeAction));
    }

  }
}
