/*
 * Runs a coloring mini-game in which the player picks a color from clickable swatches and clicks
 * objects in the world to paint them with it. Init merges the click streams of all swatches into
 * one reactive current color, starting with the first swatch's color. It listens for clicks
 * through an Update event relayed by the behaviour. In onEnter it subscribes so that every newly
 * picked color is shown on a preview renderer or UI graphic, and disable removes both the Update
 * handler and that subscription.
 */
using System;
using AdvancedInspector;
using Assets.Code.MiniGames;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Components.Interfaces;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.unity_serialization;
using com.beltelor.LORVARELLib.validations;
using Assets.modules.code_events.Events;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELLib.dispose;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using Input = UnityEngine.Input;

namespace Assets.Code.Screens {
  [Serializable] public class ColoringScreenRef : RuntimeSceneRefWithComponent<ColoringScreenBinding> { }

  public class ColoringScreenBinding : ScreenBehaviour, IMB_Update {
    public class Init : DefaultScreen, IScreen, IUsableScreen {
      public override Option<IScreenAssociatedScene> associatedScene { get; }
      public override bool useBackground => false;

      private readonly ColoringScreenBinding backing;
      private readonly IRxVal<Color> lastPickedColor;

      private ISubscription changingColorSub;

      public Init(
        ColoringScreenBinding backing,
        RuntimeSceneRef sceneRef
      ) : base(ScreensEnum.MiniGameColoring) {
        this.backing = backing;
        associatedScene = F.some<IScreenAssociatedScene>(new ScreenAssociatedScene(sceneRef));
        // Emissions from all swatches are joined into one stream, so the value is always the color
        // of the most recently clicked swatch.
        lastPickedColor = backing.clickableColors
          .map(color => color.colorClicked).joinAll().toRxVal(backing.clickableColors[0].color);

        backing.onUpdate += onUpdate;
      }

      private void onUpdate() {
        if (Input.GetMouseButtonDown(0)) {
          // Z is set to minus the camera's z so that the converted point lies on the z = 0 plane;
          // a camera at z = -10 gives depth 10.
          var pointerPos = backing.camera.ScreenToWorldPoint(Input.mousePosition.withZ(-backing.camera.transform.position.z));
          // Finds the collider under the pointer and looks for a Colorable on it or on a parent;
          // if either is missing, nothing is painted.
          var
            hitColorable = Physics2D.OverlapPoint(pointerPos)
              .opt().flatMap(col => col.gameObject.GetComponentInParent<Colorable>().opt());
          // The option holds at most one value, so this paints zero objects or one.
          foreach (var colorable in hitColorable) {
            backing.onColorPainted.invoke();
            colorable.setColor(lastPickedColor.value);
          }
        }
      }

      public override void onEnter() {
        base.onEnter();
        changingColorSub =
          lastPickedColor
           .subscribe(gameObject, color => {
             backing.onColorSelected.invoke();
             // The preview is either a Renderer, whose material color is set, or a UI Graphic,
             // whose color is set directly.
             backing.pickedColor.value.voidFold(
               renderer => renderer.material.color = color,
               graphic => graphic.color = color
             );
           });
      }

      public override void disable() {
        backing.onUpdate -= onUpdate;
        changingColorSub.unsubscribe();
        base.disable();
      }

      public override GameObject gameObject => backing.gameObject;
    }

    /// <summary>
    /// Lets Init hook into this behaviour's Update without being a MonoBehaviour itself.
    /// </summary>
    private event Action onUpdate;

    public void Update() {
      if (onUpdate != null) onUpdate();
    }

    [SerializeField, NotNull, NonEmpty] private ClickableColor[] clickableColors;
    /// <summary>
    /// Concrete subclass, so the inspector can serialize a Renderer-or-Graphic choice.
    /// </summary>
    [Serializable]
    public class UnityEitherRenderers : UnityEither<Renderer, Graphic> {
      public UnityEitherRenderers() { }
      public UnityEitherRenderers(Either<Renderer, Graphic> either) : base(either) { }
    }

    [SerializeField, NotNull] private UnityEitherRenderers pickedColor;
    [SerializeField, NotNull] private Camera camera;

    [SerializeField, NotNull, CreateDerived]
    private CodeEvent[] onColorSelected = CodeEvent.empty;

    [SerializeField, NotNull, CreateDerived]
    private CodeEvent[] onColorPainted = CodeEvent.empty;
  }
}
