using System;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Pools;
using UnityEngine;

namespace Assets.Code.Screens.Dialog {
  public class ModalInputDialog : ModalDialog {
    protected ModalInputDialog(GameObjectPool<DialogBinding> pool, Vector2 size, ButtonAction closeAction) : base(pool, size, closeAction) { }
  
    /// <summary>
    /// Modal dialog which will not be destroyed when back button is pressed. 
    /// </summary>
    public static ModalInputDialog runInput(string text, string placeholderText, These<ButtonData, ButtonData> buttons, GameObjectPool<DialogBinding> pool, ButtonAction closeAction, bool showClose=false, Vector2 size=default(Vector2)) {
      var dialog = new ModalInputDialog(pool, size, closeAction);
      setup(dialog, dialog.binding.setupForModalInputDialog(text, placeholderText, buttons, showClose, closeAction));
      
      return dialog;
    }

    /// <summary>
    /// Only supports right button because input is returned to the button 
    /// callback, not called when input modified.
    /// </summary>
    public struct ButtonData {
      public readonly ButtonCommonData common;
      public readonly Fn<string, ButtonAction> action;

      public ButtonData(ButtonCommonData common, Fn<string, ButtonAction> action = null) {
        this.common = common;
        this.action = action ?? (s => BA_NoOp.instance);
      }

      public ButtonData(string text, ButtonColor color, Fn<string, ButtonAction> action = null)
      : this(new ButtonCommonData(text, color), action) {
      }
    }
  }
}
