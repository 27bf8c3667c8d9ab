/*
 * Plays a text-then-icon effect. One paused DOTween sequence is built in Start, replayed by
 * runAnimations and killed in OnDestroy.
 */
using com.beltelor.LORVARELLib.Components.Interfaces;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.Screens.Bindings {
  public class BackflipEffectBinding : MonoBehaviour, IMB_Start, IMB_OnDestroy {
    [NotNull] public DOTweenAnimation iconAnim;
    [NotNull] public Graphic textGraphic;

    DG.Tweening.Tween textTween;

    public void Start() {
      disableItems();

      // SetAutoKill(false) keeps the finished sequence alive so Restart can replay it. Start must
      // run before runAnimations, or textTween is still null. Over the first 0.4s the text shrinks
      // from 2.5x to normal size while it fades in.
      textTween = DOTween.Sequence().Pause().SetAutoKill(false)
        // Text in.
        .AppendCallback(() => textGraphic.gameObject.SetActive(true))
        .Insert(0f, textGraphic.transform.DOScale(1f, 0.4f).ChangeStartValue(Vector3.one * 2.5f).SetEase(Ease.InQuint))
        .Insert(0f, textGraphic.DOFade(1f, 0.4f).ChangeStartValue(new Color(0, 0, 0, 0)).SetEase(Ease.Linear))
        // Backflip icon
        .InsertCallback(
          0.4f,
          () => {
            // Once the text has landed at 0.4s, the icon is shown and its own tween is restarted
            // from the beginning.
            iconAnim.gameObject.SetActive(true);
            iconAnim.tween.Restart();
          }
        )
        // Text out
        .InsertCallback(2.5f, disableItems);
    }

    /// <summary>
    /// Runs at startup and again 2.5s into the sequence, hiding the text and the icon.
    /// </summary>
    void disableItems() {
      iconAnim.gameObject.SetActive(false);
      textGraphic.gameObject.SetActive(false);
    }

    public void runAnimations() { textTween.Restart(); }

    public void OnDestroy() { textTween.Kill(); }
  }
}
