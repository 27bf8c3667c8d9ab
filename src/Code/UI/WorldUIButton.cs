/*
 * Shows a screen-space button that tracks this object's world position and runs the configured
 * events when it is pressed. Setup waits in Start until the play screen reports it is ready,
 * because the camera, the UI parent and the input action all come from it. LateUpdate then moves
 * the button to this object's on-screen spot every frame. Enabling and disabling this component
 * shows and hides the button, each time firing its own event list.
 */
using System;
using AdvancedInspector;
using Assets.Code.Screens;
using Assets.Code.Screens.PlayUI;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELGame.Components.Controller;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using InControl;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;

namespace Assets.Code.UI {
  /// <summary>
  /// Nothing runs until the initialized flag is set inside the play-screen callback, so LateUpdate
  /// is a no-op before then.
  /// </summary>
  public class WorldUIButton : MonoBehaviour, IMB_Start, IMB_OnEnable, IMB_LateUpdate, IMB_OnDisable {
    [SerializeField, NotNull, CreateDerived, FormerlySerializedAs("codeEvents")]
    CodeEvent[] onDownCodeEvents = CodeEvent.empty;
    [SerializeField, NotNull, CreateDerived]
    CodeEvent[] onEnableCodeEvents = CodeEvent.empty;
    [SerializeField, NotNull, CreateDerived]
    CodeEvent[] onDisableCodeEvents = CodeEvent.empty;

    [SerializeField, DontAllowSceneObject] private UIDownUpForwarder prefab;
    [SerializeField] private bool disableOnClick;
    [SerializeField] private bool turnOnButtonOnEnable;
    [SerializeField] private bool onlyTouch;
    
    /// <summary>
    /// Set only at the end of the ready callback, after the camera and the button instance exist.
    /// </summary>
    bool initialized;

    UIDownUpForwarder uiDownUpForwarder;
    Camera camera;
    
    public void Start() {
      // The callback does all of the setup, so the camera and button stay unassigned until the
      // play screen is initialized.
      PlayScreen.onPlayScreenInitialized(instance => {
        camera = instance.camera;
        uiDownUpForwarder = Instantiate(prefab);
        
        // The loop runs at most once, and only when the play UI init is the standard kind;
        // otherwise the button keeps its default parent.
        foreach (var init in F.opt(instance.playUIInit as Assets.Code.Screens.PlayUI.StandardPlayUI.Init)) {
          uiDownUpForwarder.transform.SetParent(init.backing.transform, false);
          // Placing the button one sibling after goZone draws it just above that element.
          uiDownUpForwarder.transform.SetSiblingIndex(init.backing.goZone.transform.GetSiblingIndex() + 1);
        }
        
        var playUIButton = new PlayUI.PlayUIButton(
          uiDownUpForwarder,
          new GameObject[] { uiDownUpForwarder.gameObject },
          new[] { InputController.playerActions.y },
          null,
          () => uiDownUpForwarder.enabled && 
                uiDownUpForwarder.gameObject.activeInHierarchy
        );

        Action buttonAction = () => {
          onDownCodeEvents.invoke();

          // Turning the component off triggers OnDisable, which hides the button and fires the
          // disable events.
          if (disableOnClick) enabled = false;
        };

        (onlyTouch ? playUIButton.onClick : playUIButton.onDown)
          .subscribe(gameObject, _ => buttonAction());
        initialized = true;
      });
    }
    
    public void LateUpdate() {
      if (initialized && uiDownUpForwarder) {
        // Viewport coordinates run from 0 to 1 across the camera view.
        var screenPoint = camera.WorldToViewportPoint(transform.position);
        var rectTransform = (RectTransform) uiDownUpForwarder.transform;
        var canvasSize = ((RectTransform) rectTransform.parent).rect.size;
        var anchoredX = screenPoint.x * canvasSize.x;
        // Subtracting 1 measures Y downward from the parent's top edge, which fits a top-left
        // anchor; e.g. viewport (0.5, 0.25) on an 800x600 parent gives (400, -450).
        var anchoredY = (screenPoint.y - 1) * canvasSize.y;
        rectTransform.anchoredPosition = new Vector2(anchoredX, anchoredY);
      }
    }

    public void OnDisable() {
      // Before setup finishes there is no button yet, so the disable events are not fired either.
      if (uiDownUpForwarder) {
        uiDownUpForwarder.gameObject.SetActive(false);
        onDisableCodeEvents.invoke();
      }
    }

    public void OnEnable() {
      // Before setup the button is null, so an early OnEnable does nothing; the events fire only
      // when the button is actually turned back on.
      if (uiDownUpForwarder && turnOnButtonOnEnable) {
        uiDownUpForwarder.gameObject.SetActive(true);
        onEnableCodeEvents.invoke();
      }
    }
  }
}
