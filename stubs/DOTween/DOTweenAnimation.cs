// Stand-in for DOTween's animation components (DG.Tweening): a tween set up in a scene, built on Awake.
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening.Core {
  public abstract class ABSAnimationComponent : MonoBehaviour {
    public Tween tween;
  }
}

namespace DG.Tweening {
  public enum DOTweenAnimationType { None, Move, LocalMove, Rotate, LocalRotate, Scale, Color, Fade, ShakeRotation }

  public class DOTweenAnimation : ABSAnimationComponent {
    public DOTweenAnimationType animationType;
    public Component target;
    public float delay, duration = 1, endValueFloat;
    public Ease easeType = Ease.OutQuad;
    public LoopType loopType;
    public int loops = 1;
    public bool isRelative, isFrom, isIndependentUpdate, autoPlay = true, autoKill = true;
    public Vector3 endValueV3;
    public Color endValueColor = Color.white;

    void Awake() => CreateTween();

    // Builds the tween from the settings, in place of any earlier one.
    public void CreateTween() {
      tween?.Kill();
      tween = null;
      var tr = target is Transform x ? x : transform;
      var tinted = target ?? (Component) GetComponent<Graphic>() ?? GetComponent<SpriteRenderer>();
      switch (animationType) {
        case DOTweenAnimationType.Move: tween = tr.DOMove(endValueV3, duration); break;
        case DOTweenAnimationType.LocalMove: tween = tr.DOLocalMove(endValueV3, duration); break;
        case DOTweenAnimationType.Rotate: tween = tr.DORotate(endValueV3, duration); break;
        case DOTweenAnimationType.LocalRotate: tween = tr.DOLocalRotate(endValueV3, duration); break;
        case DOTweenAnimationType.Scale: tween = tr.DOScale(endValueV3, duration); break;
        case DOTweenAnimationType.ShakeRotation: tween = tr.DOShakeRotation(duration, endValueFloat); break;
        // Only Graphic and SpriteRenderer targets get a colour or fade tween here, and any other
        // target leaves no tween; DOTween's component also tints renderer materials and lights.
        case DOTweenAnimationType.Color:
        case DOTweenAnimationType.Fade:
          if (tinted is Graphic g) tween = animationType == DOTweenAnimationType.Fade ? g.DOFade(endValueFloat, duration) : g.DOColor(endValueColor, duration);
          else if (tinted is SpriteRenderer s) tween = animationType == DOTweenAnimationType.Fade
            ? ShortcutExtensions.fade(s, () => s.color, c => s.color = c, endValueFloat, duration)
            : ShortcutExtensions.color(s, () => s.color, c => s.color = c, endValueColor, duration);
          break;
      }
      if (tween == null) return;
      tween.SetDelay(delay).SetEase(easeType).SetLoops(loops, loopType).SetRelative(isRelative).SetAutoKill(autoKill)
        .SetUpdate(isIndependentUpdate);
      if (isFrom && tween is Tweener tw) tw.From();
      if (!autoPlay) tween.Pause();
    }

    void OnDestroy() => tween?.Kill();

    public void DOPlay() => tween?.Play();
    public void DOPause() => tween?.Pause();
    public void DOPlayBackwards() => tween?.PlayBackwards();
    public void DORewind() => tween?.Rewind();
    public void DOGoto(float time, bool andPlay = false) => tween?.Goto(time, andPlay);
    /// <summary>
    /// fromHere is ignored, so the tween always restarts from its original start; DOTween uses it
    /// to restart from the target's current position.
    /// </summary>
    public void DORestart(bool fromHere = false) => tween?.Restart();
  }

  public class DOTweenPath : ABSAnimationComponent {
    public List<Vector3> wps = new List<Vector3>();
  }
}
