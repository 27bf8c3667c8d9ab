/*
 * Connects inspector-configured code events to the phases of a block action. Callers pass an
 * ActionState to invokeEvents, which fires the matching event list.
 */
using System;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using JetBrains.Annotations;
using UnityEngine;

namespace Code.Blocks {
  [Help(HelpType.Info, helpInformation, Position = HelpPosition.Before)]
  public class BlockActionIndicator : MonoBehaviour {
    /// <summary>
    /// The Help attribute shows this text as an info box above the component in the inspector, so
    /// it should describe each event list the designer can fill.
    /// </summary>
    private const string helpInformation =
      "OnActionStart is called when an action starts" +
      "\nOnActionEnd is called when an action is completed successfully" +
      "\nOnActionCancelled is called when the player lifts up the finger" +
      "\nOnActionInvalid is called when the player tries to mine unminable block, is out of blocks to place, etc" +
      "\nOnActionStopped is called when an action is interrupted with a new action\nI.E. the player moves touch from one spot to another and starts a new action";

    public enum ActionState { Started, Completed, Cancelled, Invalid, Stopped }
    /// <summary>
    /// Each list starts as CodeEvent.empty instead of null, which matches the NotNull marking and
    /// gives a fresh component nothing to fire.
    /// </summary>
    [SerializeField, NotNull, CreateDerived] private CodeEvent[] onActionStart     = CodeEvent.empty;
    [SerializeField, NotNull, CreateDerived] private CodeEvent[] onActionEnd       = CodeEvent.empty;
    [SerializeField, NotNull, CreateDerived] private CodeEvent[] onActionCancelled = CodeEvent.empty;
    [SerializeField, NotNull, CreateDerived] private CodeEvent[] onActionInvalid   = CodeEvent.empty;
    [SerializeField, NotNull, CreateDerived] private CodeEvent[] onActionStopped   = CodeEvent.empty;

    /// <summary>
    /// Exactly one list fires per call, chosen by the state; the order of events within a list is
    /// left to invoke.
    /// </summary>
    public void invokeEvents(ActionState actionState) {
      switch (actionState) {
        case ActionState.Started:
          onActionStart.invoke();
          break;
        case ActionState.Completed:
          onActionEnd.invoke();
          break;
        case ActionState.Cancelled:
          onActionCancelled.invoke();
          break;
        case ActionState.Invalid:
          onActionInvalid.invoke();
          break;
        case ActionState.Stopped:
          onActionStopped.invoke();
          break;
        // Any value outside the five declared states, for example one cast from an int, throws
        // instead of silently firing nothing.
        default: throw new ArgumentOutOfRangeException(nameof(actionState), actionState, null);
      }
    }
  }
}
