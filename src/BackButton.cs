/*
 * Holds the wiring for a back button: a UIDownUpForwarder reference and two serialized CodeEvent
 * arrays, one for press and one for release, read through getters and starting as CodeEvent.empty
 * rather than null.
 */
using com.beltelor.LORVARELLib.Components;
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELLib.Extensions;
using JetBrains.Annotations;
using UnityEngine;
using com.beltelor.LORVARELLib.Functional;

public class BackButton : MonoBehaviour {

	[NotNull]
	public UIDownUpForwarder button;
	
	public CodeEvent[] buttonPressed { get { return _buttonPressed; } }
	public CodeEvent[] buttonReleased { get { return _buttonReleased; } }

	[CreateDerived, SerializeField, NotNull]
	private CodeEvent[] _buttonPressed = CodeEvent.empty;

	[SerializeField, NotNull, CreateDerived]
	private CodeEvent[] _buttonReleased = CodeEvent.empty;
}
