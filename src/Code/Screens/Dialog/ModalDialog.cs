/*
 * Shows a modal dialog that slides in from above and out below, and tracks every open dialog in a
 * static list. Button clicks from the binding and back presses from handleBack are merged into one
 * stream. The first action from either stream runs its code, if any, and then closes the dialog.
 * Closing unsubscribes, hides the overlay, slides the dialog out and disposes it when the tween
 * ends.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Pools;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.Assertions;

namespace Assets.Code.Screens.Dialog {
  public partial class ModalDialog : FloatingWindow {
    /// <summary>
    /// Dialogs are kept in opening order, so the last entry is the topmost one.
    /// </summary>
    private static readonly List<ModalDialog> dialogList = new List<ModalDialog>();

    /// <summary>
    /// Returns false when no dialog is open, so the caller can handle back itself. Otherwise it
    /// sends the topmost dialog's closeAction through onBack, which runs the same handler as a
    /// button press. That handler removes the dialog from the list.
    /// </summary>
    public static bool handleBack() {
      if (dialogList.Count == 0) return false;
      var dialog = dialogList[dialogList.Count - 1];
      dialog.onBack.push(dialog.closeAction);
      return true;
    }

    /// <summary>
    /// A single shared instance with a private constructor; its only effect is to close the dialog.
    /// </summary>
    public class BA_NoOp : ButtonAction {
      private BA_NoOp() { }
      public static readonly BA_NoOp instance = new BA_NoOp();
    }

    public class BA_Code : ButtonAction {
      public readonly Action onClick;
      public BA_Code(Action onClick) { this.onClick = onClick; }
    }

    public struct ButtonCommonData {
      public readonly string text;
      public readonly ButtonColor color;

      public ButtonCommonData(string text, ModalDialog.ButtonColor color) {
        this.text = text;
        this.color = color;
      }
    }

    public struct ButtonData {
      public readonly ButtonCommonData common;
      public readonly ButtonAction action;

      /// <summary>
      /// A null action becomes BA_NoOp, so a button with no action still closes the dialog.
      /// </summary>
      public ButtonData(ButtonCommonData common, ButtonAction action = null) {
        this.common = common;
        this.action = action ?? BA_NoOp.instance;
      }

      public ButtonData(string text, ButtonColor color, ButtonAction action = null) : this(new ButtonCommonData(text, color), action) { }
    }

    public enum Button {
      CLOSE,
      BUTTON1,
      BUTTON2
    }

    public enum ButtonColor {
      GREEN,
      ORANGE
    }

    public IObservable<ButtonAction> onButton { get; private set; }

    private ISubscription subscription;
    private readonly ButtonAction closeAction;
    private readonly Subject<ButtonAction> onBack = new Subject<ButtonAction>();

    protected ModalDialog(GameObjectPool<DialogBinding> pool, Vector2 size, ButtonAction closeAction) : base(pool, size) {
      this.closeAction = closeAction;
    }

    public static ModalDialog run(
      string text, These<ButtonData, ButtonData> buttons, GameObjectPool<DialogBinding> pool, ButtonAction closeAction,
      bool showClose = false, Vector2 size = default(Vector2)
    ) {
      var md = new ModalDialog(pool, size, closeAction);
      setup(md, md.binding.setupForModalDialog(text, buttons, showClose, closeAction));
      return md;
    }

    /// <summary>
    /// The subscription is made before the dialog is added to dialogList. So a back press can only
    /// reach a dialog that can already react to it.
    /// </summary>
    protected static void setup(ModalDialog md, IObservable<ButtonAction> onButton) {
      md.onButton = onButton;
      md.subscription = onButton.join(md.onBack).subscribe(
        NoOpDisposableTracker.instance,
        a => {
          var code = a as BA_Code;
          if (code != null) code.onClick();
          md.close();
          dialogList.Remove(md);
        }
      );
      md.startAnimation();
      dialogList.Add(md);
    }

    /// <summary>
    /// From() turns the tween around, so the dialog moves from y = 1000 to where it is now.
    /// SetUpdate(true) runs the tween on unscaled time, so it still plays when Time.timeScale is 0.
    /// </summary>
    private void startAnimation() {
      gameObject.transform
        .DOLocalMoveY(1000, binding.animationDuration)
        .SetUpdate(true)
        .From();
    }

    private void close() {
      // Unsubscribing first means clicks or back presses during the exit tween are ignored.
      subscription.unsubscribe();
      binding.overlay.gameObject.SetActive(false);
      gameObject.transform
        .DOLocalMoveY(-1000, binding.animationDuration)
        .SetUpdate(true)
        .OnComplete(Dispose);
    }
  }
}
