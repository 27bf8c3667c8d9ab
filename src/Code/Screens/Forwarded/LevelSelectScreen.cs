/*
 * Builds a level-selection screen in two parts: the MonoBehaviour holds a serialized panel, and
 * createScreen wraps it in a nested Init screen object. Init reports the behaviour's GameObject
 * and forwards the panel's level button clicks as the level-start stream. The other createScreen
 * arguments go unused here, and subclasses override the method with the same signature.
 */
using System.Collections.Immutable;
using AdvancedInspector;
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.ScreenElements;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens.Forwarded {
  [AdvancedInspector(true)]
  public class LevelSelectScreen : ScreenBehaviour {
    [SerializeField] protected LevelSelectPanelBase levelSelectPanel;

    public virtual Init createScreen(IObserver<ScreenEvent> eventStream, WorldModel world, Camera canvasCamera, IRxVal<ScreenPosition> mouse) =>
      new Init(this);

    public class Init : DefaultScreen {
      private readonly LevelSelectScreen backing;

      /// <summary>
      /// Subclasses override this stream; here a level button click starts the level directly.
      /// </summary>
      public virtual Observable<LevelId> levelStart => backing.levelSelectPanel.levelButtonClick;
      public override GameObject gameObject => backing.gameObject;
      public LevelSelectPanelBase levelSelectPanel => backing.levelSelectPanel;
      public override ImmutableSortedSet<ScreenTag> tags { get; } =
        ImmutableSortedSet.Create(ScreenTag.Menu, ScreenTag.Restart);

      public Init(LevelSelectScreen backing) : base(ScreensEnum.LevelSelect) {
        this.backing = backing;
      }
    }
  }
}
