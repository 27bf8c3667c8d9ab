/*
 * Draggable piece in a shape-into-slot mini-game. It caches its own transform on Awake and has one
 * method per drag outcome, each firing an inspector-configured event list. Callers decide which
 * outcome happened; this class only forwards to the matching events.
 */
using AdvancedInspector;
using JetBrains.Annotations;
using com.beltelor.LORVARELLib.Components.Interfaces;
using UnityEngine;
using Assets.modules.code_events.Events;

namespace Assets.Code.MiniGames {
  public class Shape : MonoBehaviour, IMB_Awake {
    /// <summary>
    /// Hides the inherited transform with a copy cached in Awake; it stays null until Awake runs,
    /// so it must not be read earlier.
    /// </summary>
    public Transform transform { get; private set; }
    public void Awake() {
      transform = base.transform;
    }

    [SerializeField, NotNull, CreateDerived]
    private Assets.modules.code_events.Events.CodeEvent[] _onShapeDragStarted =
      Assets.modules.code_events.Events.CodeEvent.empty;

    [SerializeField, NotNull, CreateDerived]
    private Assets.modules.code_events.Events.CodeEvent[] _onShapeMatchedIntoSlot =
      Assets.modules.code_events.Events.CodeEvent.empty;

    [SerializeField, NotNull, CreateDerived]
    private Assets.modules.code_events.Events.CodeEvent[] _onShapeMismatchedIntoSlot =
      Assets.modules.code_events.Events.CodeEvent.empty;

    [SerializeField, NotNull, CreateDerived]
    private Assets.modules.code_events.Events.CodeEvent[] _onShapeDragEndedNotOnASlot =
      Assets.modules.code_events.Events.CodeEvent.empty;

    [SerializeField, NotNull, CreateDerived]
    private Assets.modules.code_events.Events.CodeEvent[] _onShapeReturnedToStartPosition =
      Assets.modules.code_events.Events.CodeEvent.empty;

    /// <summary>
    /// Every list defaults to empty, so an outcome with nothing configured is a no-op.
    /// </summary>
    public void onShapeDragStarted() => _onShapeDragStarted.invoke();
    public void onShapeMatchedIntoSlot() => _onShapeMatchedIntoSlot.invoke();
    public void onShapeMismatchedIntoSlot() => _onShapeMismatchedIntoSlot.invoke();
    public void onShapeDragEndedNotOnASlot() => _onShapeDragEndedNotOnASlot.invoke();
    public void onShapeReturnedToStartPosition() => _onShapeReturnedToStartPosition.invoke();
  }
}
