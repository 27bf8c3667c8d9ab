/*
 * Lists the mini-game buttons for a coloring book screen, each linked to a coloring screen, and
 * exposes them read-only as a sequence.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using Assets.Code.Screens;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELLib.validations;
using JetBrains.Annotations;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Assets.Code.MiniGames {
  public partial class ColoringBookBinding : ScreenBehaviour {
    [SerializeField, NotNull, NonEmpty]
    private MiniGameButtonWithColoringScreenRef[] _colorableImages;

    public IEnumerable<MiniGameButtonWithColoringScreenRef> colorableImages => _colorableImages;

    /// <summary>
    /// Closes the generic base over ColoringScreenRef, so the serialized array has a concrete
    /// element type that Unity can store.
    /// </summary>
    [Serializable]
    public class MiniGameButtonWithColoringScreenRef : 
      MiniGameButtonWithRuntimeSceneRef<ColoringScreenRef> {}
  }
}
