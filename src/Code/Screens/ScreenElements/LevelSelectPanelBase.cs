/*
 * Base for level-select panels: it holds the world, the created level buttons and a click subject
 * that subclasses push level ids into. Each time the panel is enabled, every button is rebound to
 * the stored world.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine.EventSystems;

#pragma warning disable 649

namespace Assets.Code.Screens.ScreenElements {
  public abstract class LevelSelectPanelBase : UIBehaviour, IWorldBoundedScreenElement {
    protected readonly List<LevelButton> buttons = new List<LevelButton>();
    private Models.WorldModel world;
    protected readonly Subject<Models.LevelId> _levelButtonClick =
      new Subject<Models.LevelId>();
    public Observable<Models.LevelId> levelButtonClick => _levelButtonClick;

    public void init(Models.WorldModel world) {
      this.world = world;
    }

    protected override void OnEnable() {
      refresh();
    }

    /// <summary>
    /// Rebinds each button to the current world with the level id it already has, so its shown
    /// state can refresh without building new buttons.
    /// </summary>
    protected void refresh() {
      for (int i = 0; i < buttons.Count; i++) {
        buttons[i].setWorld(world, buttons[i].levelId);
      }
    }
  }
}
