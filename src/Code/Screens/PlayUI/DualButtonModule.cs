/*
 * Turns a pair of left/right buttons into one reactive steering value in the range -1 to 1. Init
 * builds a PlayUIButton for each side, passing that side's PlayerAction list. It maps each press
 * to a value and each release to 0, then sums the two sides. enableButtons shows or hides the
 * button visuals apart from that input wiring.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.unity_serialization;
using InControl;
using UnityEngine.UI;

namespace Assets.Code.Screens.PlayUI {
  [Serializable] public class DualButtonOption : UnityOption<DualButtonModule> {}

  [Serializable]
  public class DualButtonModule : MonoBehaviour {
    [SerializeField] [NotNull] private UIDownUp   leftButton, rightButton;
    [SerializeField] [NotNull] private GameObject leftButtonVisual, rightButtonVisual;
    [SerializeField] [NotNull] public  Image      leftImage, rightImage;
    public                             Image[]    controllerTiltImages;

    public class Init {
      public readonly IRxVal<float> outputRx;
      public readonly DualButtonModule backing;

      public Init(
        MonoBehaviour coroutineBehaviour, DualButtonModule backing, IList<PlayerAction> leftActions,
        IList<PlayerAction> rightActions, Fn<bool> pauseState
      ) {
        this.backing = backing;
        var leftButton = new PlayUI.PlayUIButton(
          coroutineBehaviour, new[] { backing.leftButton.gameObject }, leftActions, null, pauseState
          );
        var rightButton = new PlayUI.PlayUIButton(
          coroutineBehaviour, new[] { backing.rightButton.gameObject }, rightActions, null, pauseState
        );

        // toRxVal(0f) starts each side as released, so the output reads 0 before any press. The
        // latest down or up event then sets that side's value.
        var leftAmount =
          leftButton.onDown.map(_ => 1f).join(leftButton.onUp.map(_ => 0f)).toRxVal(0f);
        var rightAmount =
          rightButton.onDown.map(_ => -1f).join(rightButton.onUp.map(_ => 0f)).toRxVal(0f);

        // Holding both buttons cancels out: left 1 plus right -1 gives 0. Releasing right then
        // gives 1.
        outputRx = leftAmount.zip(rightAmount, F.add2F);
      }

      /// <summary>
      /// This only toggles the visual objects and does not touch the PlayUIButton wiring or
      /// outputRx.
      /// </summary>
      public void enableButtons(bool enabled) {
        backing.leftButtonVisual.SetActive(enabled);
        backing.rightButtonVisual.SetActive(enabled);
      }
    }
  }
}
