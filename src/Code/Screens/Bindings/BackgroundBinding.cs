/*
 * Inspector data for a background. It holds one CodeEvent array for leaving the play screen, one
 * for entering it, and an optional object to bake into a single static sprite. Each field is
 * exposed only through a read-only property, and both arrays start as CodeEvent.empty rather than
 * unassigned.
 */
using Assets.modules.code_events.Events;
using AdvancedInspector;
using com.beltelor.LORVARELLib.unity_serialization;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.Bindings {
  public class BackgroundBinding : MonoBehaviour {
    [SerializeField, NotNull, CreateDerived]
    CodeEvent[] _outOfPlayScreen = CodeEvent.empty;
    public CodeEvent[] outOfPlayScreen { get { return _outOfPlayScreen; } }

    [SerializeField, NotNull, CreateDerived]
    CodeEvent[] _onPlayScreen = CodeEvent.empty;
    public CodeEvent[] onPlayScreen { get { return _onPlayScreen; } }

    [SerializeField, Help(
       HelpType.Info, 
       "If set, a single sprite is generated (from this gameobject) and put in the scene for optimization, " +
       "after that the gameobject is disabled."
     )]
    UnityOptionGameObject _staticBackground;
    public UnityOptionGameObject staticBackground { get { return _staticBackground; } }
  }
}
