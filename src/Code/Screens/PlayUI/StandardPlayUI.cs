/*
 * Serialized references and the construction contract for the standard play overlay. The inspector
 * supplies the go zone, its images, the banner offset, the go press and release events, the UI
 * anchor, the health bar, the back button and the tilt prefab. StandardPlayUIConstructorParams
 * gathers the runtime inputs: world, reactive flags, optional HP, car, style and pause panel. The
 * nested Init reads the backing component's fields through its backing reference.
 */
using AdvancedInspector;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.unity_serialization;
using InControl;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using DG.Tweening;
using Assets.Code.Screens.Bindings;

namespace Assets.Code.Screens.PlayUI {
  public partial class StandardPlayUI : PlayUI {
    /// <summary>
    /// FormerlySerializedAs keeps references that were saved under the old field name, so existing
    /// scenes and prefabs keep their wiring.
    /// </summary>
    [UnityEngine.Serialization.FormerlySerializedAs("goButton"), NotNull] public UIDownUp goZone;

    [UnityEngine.Serialization.FormerlySerializedAs("goButtonImage"), Help(HelpType.Info, "Reference to the go forward image component."), SerializeField, NotNull]
    Image _goButtonImage;

    public Image goButtonImage => _goButtonImage;

    [Help(HelpType.Info, "Reference to the go forward button visual part, without the click zone."), SerializeField, NotNull]
    GameObject goButtonImageGO;

    [SerializeField, NotNull] Image[] goControllerImages;
    /// <summary>
    /// The value of 75 applies only where nothing has been serialized. A value set in the inspector
    /// overrides it.
    /// </summary>
    [SerializeField] int bannerOffsetY = 75;
    /// <summary>
    /// Starts as CodeEvent.empty, so the field holds a value even before serialization assigns
    /// events.
    /// </summary>
    [SerializeField, NotNull, CreateDerivedAttribute] CodeEvent[] goPressed = CodeEvent.empty;
    [SerializeField, NotNull, CreateDerivedAttribute] CodeEvent[] goReleased = CodeEvent.empty;
    [SerializeField, NotNull] Transform uIPosition;
    [SerializeField, NotNull] private HealthBarBindingOption healthBar;
    [SerializeField, NotNull] private BackButtonBindingOption backButtonOpt;
    /// <summary>
    /// DontAllowSceneObject limits this field to a prefab asset, not an instance in the scene.
    /// </summary>
    [SerializeField, NotNull, DontAllowSceneObject] DualButtonOption tiltPrefab;

    // Because we can have multiple factory methods, we express
    // constructor parameters with a struct.
    // ReSharper disable MemberCanBePrivate.Global
    public struct StandardPlayUIConstructorParams {
      public readonly WorldBinding selectedWorld;
      public readonly IRxVal<bool> moveGUIUp;
      public readonly Option<IRxVal<uint>> hpOpt;
      public readonly BaseCar car;
      public readonly UnityOptionGraphicStyle graphicStyleOpt;
      public readonly PausePanelBinding pausePanel;
      public readonly IRxRef<bool> goEnabled, tiltEnabled, actionsEnabled;

      /// <summary>
      /// The constructor only copies its arguments into readonly fields. A
      /// default(StandardPlayUIConstructorParams) leaves every field null and would break the
      /// NotNull expectations.
      /// </summary>
      public StandardPlayUIConstructorParams(
        [NotNull] WorldBinding selectedWorld, [NotNull] IRxVal<bool> moveGUIUp,
        [NotNull] Option<IRxVal<uint>> hpOpt, [NotNull] BaseCar car,
        [NotNull] UnityOptionGraphicStyle graphicStyleOpt,
        [NotNull] PausePanelBinding pausePanel,
        [NotNull] IRxRef<bool> goEnabled,
        [NotNull] IRxRef<bool> tiltEnabled,
        [NotNull] IRxRef<bool> actionsEnabled
      ) {
        this.selectedWorld = selectedWorld;
        this.moveGUIUp = moveGUIUp;
        this.hpOpt = hpOpt;
        this.car = car;
        this.graphicStyleOpt = graphicStyleOpt;
        this.pausePanel = pausePanel;
        this.goEnabled = goEnabled;
        this.tiltEnabled = tiltEnabled;
        this.actionsEnabled = actionsEnabled;
      }
    }

    public partial class Init : PlayUI.Init {
      public readonly StandardPlayUI backing;
      protected readonly PlayUI.PlayUIButton go;
      protected readonly IRxVal<bool> tiltActive;
      protected readonly IRxVal<bool> actionsActive;
      /// <summary>
      /// Reads backing.uIPosition on every access instead of caching it, so it always reflects the
      /// backing component's current field.
      /// </summary>
      protected Transform uiPositionTransform => backing.uIPosition;

      /// <summary>
      /// For example, property "hpOpt" on an object named "UI" gives "Initializing
      /// StandardPlayUI(UI) with hpOpt, but it is not defined!".
      /// </summary>
      string initErrorMsg(string property) =>
        $"Initializing {nameof(StandardPlayUI)}({backing.name}) with {property}, " +
        "but it is not defined!";
    }
  }
}
