/*
 * Clickable object that moves between two resting states through forward and backward tweens and
 * reports Animating while a tween runs. A pointer click is only pushed to the click stream, and
 * subscribers choose whether to call playForward or rollBack.
 */
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using TAction = UnityEngine.EventSystems.IPointerClickHandler;

namespace Assets.Code.MiniGames {
  /// <summary>
  /// A collider is required so physics raycasts can deliver pointer clicks to this object.
  /// </summary>
  [RequireComponent( typeof(Collider) )]
  public sealed class TwoStateToggleable : MonoBehaviour, TAction {
    public enum State : byte { A, B, Animating }

    public State state { get; private set; } = State.A;

    [SerializeField, NotNull] private DOTweenAnimation _transitionForward;
    [SerializeField, NotNull] private DOTweenAnimation _transitionBackwards;

    private readonly Subject<Unit> _click = new Subject<Unit>();
    public IObservable<Unit> click => _click;

    public Tween current { get; private set; }

    public void OnPointerClick(PointerEventData eventData) {
      _click.push(F.unit);
    }    

    /// <summary>
    /// Rewinding first restarts the tween from its beginning. The completion callback sets the
    /// target state, so the state remains Animating if the tween never completes.
    /// </summary>
    private Tween playAnimation(Tween anim, State targetedState) {
      state = State.Animating;
      anim.Rewind(true);
      anim.Play();
      return anim.OnComplete(() => state = targetedState);
    }

    private Tween play(Tween transition, State targetedState) {
      var playingTween = playAnimation(transition, targetedState);
      current = playingTween;
      return playingTween;
    }

    public Tween rollBack() { return play(_transitionBackwards.tween, State.A); }
    public Tween playForward() { return play(_transitionForward.tween, State.B); }
  }
}
