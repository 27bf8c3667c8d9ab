/*
 * Turns controller trigger input, and optionally the pointer resting at a screen border, into
 * scroll steps passed to an OnTrigger callback, and shows or hides a container depending on
 * whether a controller is connected. Init merges two streams: tracked trigger events, each
 * weighted by triggerScroll, and border direction events, each weighted by edgeScroll. It holds a
 * subscription to that merged stream only while enabled. setEnabled is driven by the
 * controller-connected value, so both the subscription and the container's visibility follow it.
 * ControllerScrollingGameObject supplies a default callback that replays each step as a synthetic
 * scroll event on a target object.
 */
using System;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Code.UI {
  public class ControllerScrolling : MonoBehaviour {
    // @formatter:off
    [Serializable] class BorderScrollingOpt : UnityOption<BorderScrolling> {}

    /// <summary>
    /// When this option is empty there is no border stream and no border alpha subscription, so
    /// only triggers scroll.
    /// </summary>
    [SerializeField] BorderScrollingOpt borderScrollingOpt;
    [SerializeField, NotNull] GameObject container;
    /// <summary>
    /// Scroll amount handed to the callback per trigger event; edgeScroll below is the amount per
    /// border event.
    /// </summary>
    [SerializeField] float triggerScroll = 50;
    [SerializeField] float edgeScroll = 25;
    // @formatter:on

    public delegate void OnTrigger(InputController.Trigger trigger, float amount);

    public class Init : IDisposable {
      readonly ControllerScrolling backing;
      readonly IObservable<Tpl<InputController.Trigger, float>> scrollObs;
      readonly Option<BorderScrolling.Init> borderScrolling;
      readonly OnTrigger onTrigger;
      /// <summary>
      /// Holds the joined trigger and border-alpha subscription; it is replaced on each subscribe
      /// and cancelled by unsubscribe and Dispose.
      /// </summary>
      ISubscription subscription = Subscription.empty;

      void subscribe() {
        // The guard keeps repeated enable calls from stacking a second subscription on top of a
        // live one.
        if (!subscription.isSubscribed)
          subscription =
            scrollObs.subscribe(NoOpDisposableTracker.instance, t => onTrigger(t._1, t._2)) 
              .join(borderScrolling.fold(Subscription.empty, bs => bs.changeBordersAlpha(NoOpDisposableTracker.instance)));
      }

      void unsubscribe() => subscription.unsubscribe();

      public Init(
        ControllerScrolling backing, Camera canvasCamera, IRxVal<ScreenPosition> mouse,
        OnTrigger onTrigger
      ) {
        this.backing = backing;
        this.onTrigger = onTrigger;

        var keyboard = 
          InputController.track(InputController.triggersList) 
                         .map(a => Tpl.a(a, backing.triggerScroll));

        // Built once here, so the direction stream below and the alpha subscription in subscribe
        // share the same BorderScrolling.Init.
        borderScrolling = backing.borderScrollingOpt.value.map(bs => new BorderScrolling.Init(bs, canvasCamera, mouse));
        var border = 
          borderScrolling.fold<IObservable<BorderScrolling.Direction>>(Observable<BorderScrolling.Direction>.empty, bs => bs.direction)
                         .map(dir => dir == BorderScrolling.Direction.Backward ? InputController.Trigger.NEGATIVE : InputController.Trigger.POSITIVE)
                         .map(a => Tpl.a(a, backing.edgeScroll));
        scrollObs = keyboard.join(border);

        // Uses the behaviour's game object as the tracker, so setEnabled runs with each connection
        // value for that object's lifetime.
        ControllerIsConnected.isConnected.subscribe(backing.gameObject, setEnabled);
      }

      public void setEnabled(bool enabled) {
        if (enabled) subscribe();
        else unsubscribe();
        // The container is toggled after subscribing or unsubscribing, so it is visible exactly
        // while scroll events are handled.
        backing.container.SetActive(enabled);
      }

      public void Dispose() => unsubscribe();
    }
  }

  public class ControllerScrollingGameObject : ControllerScrolling {
    public enum ScrollingDirection : byte { LEFT_RIGHT, TOP_DOWN }

    // @formatter:off
    [SerializeField] GameObject objectToScroll;
    [SerializeField] ScrollingDirection scrollingDirection = ScrollingDirection.LEFT_RIGHT;
    // @formatter:on

    public OnTrigger defaultAction(Option<UnityEngine.UI.CustomScrollRect> customScrollRect) =>
      (trigger, amount) => {
        // NEGATIVE flips the sign, e.g. a trigger amount of 50 becomes -50. LEFT_RIGHT puts the
        // value in scrollDelta.y and TOP_DOWN puts it in scrollDelta.x.
        var val = amount * (trigger == InputController.Trigger.NEGATIVE ? -1 : 1);
        // https://forum.unity3d.com/threads/simulate-scrolling-of-scrollrect.272899/
        var data = new PointerEventData(EventSystem.current) {
          // @formatter:off
          scrollDelta   = scrollingDirection == ScrollingDirection.LEFT_RIGHT 
            ? new Vector2(0, val)
            : new Vector2(val, 0)
          // @formatter:on
        };

        // Elastic is only a placeholder; it is never written back when no scroll rect is given.
        var origMovement = UnityEngine.UI.CustomScrollRect.MovementType.Elastic;
        foreach (var rect in customScrollRect) {
          origMovement = rect.movementType;
          rect.movementType = UnityEngine.UI.CustomScrollRect.MovementType.Clamped;
        }

        // Sends the event to objectToScroll's scroll handler synchronously, before the movement
        // type is restored.
        ExecuteEvents.Execute(objectToScroll, data, ExecuteEvents.scrollHandler);

        foreach (var rect in customScrollRect) rect.movementType = origMovement;
      };

    public class Init : ControllerScrolling.Init {
      /// <summary>
      /// Binds the base callback to this behaviour's defaultAction, so scroll steps reach
      /// objectToScroll.
      /// </summary>
      public Init(
        ControllerScrollingGameObject backing, Camera canvasCamera, IRxVal<ScreenPosition> mouse,
        Option<UnityEngine.UI.CustomScrollRect> customScrollRect
      ) : base(backing, canvasCamera, mouse, backing.defaultAction(customScrollRect)) { }
    }
  }
}
