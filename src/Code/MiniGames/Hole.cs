/*
 * Lets callers report a matched or mismatched shape, and runs the code events set for that case.
 */
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Components.Interfaces;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.MiniGames {
  public class Hole : MonoBehaviour, IMB_Awake {
    /// <summary>
    /// Hides the inherited transform with a value cached in Awake; reading it before Awake gives
    /// null.
    /// </summary>
    public Transform transform { get; private set; }

    [SerializeField, NotNull, CreateDerived]
    private CodeEvent[] _onShapeMatchedIntoSlot = CodeEvent.empty;

    [SerializeField, NotNull, CreateDerived]
    private CodeEvent[] _onShapeMismatchedIntoSlot = CodeEvent.empty;

    public void Awake() {
      transform = base.transform;
    }

    public void onShapeMatchedIntoSlot() => _onShapeMatchedIntoSlot.invoke();

    public void onShapeMismatchedIntoSlot() => _onShapeMismatchedIntoSlot.invoke();
  }
}
