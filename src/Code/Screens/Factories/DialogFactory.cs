/*
 * Builds modal dialogs from a single pool of reused DialogBinding objects. The constructor sets up
 * the pool. Each create method puts together button data and passes it, with the pool, to
 * ModalDialog.run. The Future-returning question wraps the callback form and resolves with the
 * user's choice.
 */
using Assets.Code.Screens.Dialog;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Pools;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;

namespace Assets.Code.Screens.Factories {
  public class DialogFactory {
    public readonly GameObjectPool<DialogBinding> pool;

    public DialogFactory(RectTransform defaultParent, DialogBinding dialogPrefab) {
      // The three delegates create a binding from the prefab, move it under defaultParent with
      // worldPositionStays false so it keeps its local UI layout, and deactivate it.
      pool = GameObjectPool.a(GameObjectPool.Init<DialogBinding>.withReparenting(
      "Dialog pool",
        () => Object.Instantiate(dialogPrefab),
        binding => binding.gameObject.transform.SetParent(defaultParent, worldPositionStays: false),
        binding => binding.gameObject.SetActive(false)));
    }

    /// <summary>
    /// Buttons are passed as an ordered pair, left first. With yesOnTheRightSide true the pair is
    /// (no, yes), and with false it is (yes, no). When closeAction is null, a no-op action is
    /// substituted.
    /// </summary>
    public ModalDialog createQuestion(
      string text,
      ModalDialog.ButtonData yesData,
      ModalDialog.ButtonData noData,
      ModalDialog.ButtonAction closeAction = null,
      bool yesOnTheRightSide = true,
      Vector2 size = default
    ) =>
      ModalDialog.run(
        text,
        yesOnTheRightSide ? F.these(noData, yesData) : F.these(yesData, noData),
        pool,
        closeAction ?? ModalDialog.BA_NoOp.instance,
        // If custom close available the dialog can be closed with back button
        closeAction != null,
        size
      );

    public Future<bool> createQuestion(
      string text,
      string yesText = "Yes", string noText = "No", ModalDialog.ButtonAction closeAction = null,
      bool yesOnTheRightSide = true, Vector2 size = default
    ) =>
      Future<bool>.async(p => {
        // Only the two buttons complete the promise, yes with true and no with false.
        createQuestion(
          text,
          new ModalDialog.ButtonData(yesText, ModalDialog.ButtonColor.GREEN, new ModalDialog.BA_Code(() => p.tryComplete(true))),
          new ModalDialog.ButtonData(noText, ModalDialog.ButtonColor.ORANGE, new ModalDialog.BA_Code(() => p.tryComplete(false))),
          closeAction,
          yesOnTheRightSide,
          size
        );
      });

    public ModalDialog createShortInfo(string text, string buttonText = "Close",
      ModalDialog.ButtonColor color = ModalDialog.ButtonColor.ORANGE,
      Vector2 size = default, ModalDialog.ButtonAction action = null) {
      // A null action becomes the no-op action, so the button always has an action object.
      action = action ?? ModalDialog.BA_NoOp.instance;
      // A single button only: the close action is always the no-op, and false is passed as the
      // flag that allows closing with the back button.
      return ModalDialog.run(text, new ModalDialog.ButtonData(buttonText, color, action).thiz().t<ModalDialog.ButtonData>(), pool,
        ModalDialog.BA_NoOp.instance, false, size);
    }
  }
}
