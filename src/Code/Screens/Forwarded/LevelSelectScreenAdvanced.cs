/*
 * Extends the level-select screen so a level button click opens an info panel instead of starting
 * the level at once; only that panel's play button pushes the selected level id to levelStart. The
 * constructor puts every UI subscription and the controller scrolling helper into one
 * DisposableTracker, and Dispose releases them together. A separate button opens a gas refill
 * panel, whose three buttons become refill events on the shared event stream.
 */
using System;
using AdvancedInspector;
using Assets.Code.Models;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.ScreenElements;
using Assets.Code.UI;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.Forwarded {
  [AdvancedInspector(true)]
  public class LevelSelectScreenAdvanced : LevelSelectScreen {
    [SerializeField, NotNull] private LevelInfoPanelBinding levelInfoPanel;
    [SerializeField, NotNull] private GasRefillPanelBinding gasRefillPanel;
    [SerializeField, NotNull] private GameObject refillButton;
    [SerializeField, NotNull] private ControllerScrollingGameObject controllerScrolling;

    public override LevelSelectScreen.Init createScreen(IObserver<ScreenEvent> eventStream, WorldModel world, Camera canvasCamera, IRxVal<ScreenPosition> mouse) =>
      new Init(this, eventStream, world, canvasCamera, mouse);
    
    public new class Init : LevelSelectScreen.Init, IDisposable {
      private readonly LevelSelectScreenAdvanced backing;
      private readonly WorldModel world;
      private readonly Subject<LevelId> _advancedPlayClick = new Subject<LevelId>();
      /// <summary>
      /// Set by showLevelInfoPanel just before the info panel becomes active, so a play click
      /// pushes the level the panel is showing.
      /// </summary>
      private LevelId selectedLevelId;
      private readonly DisposableTracker tracker = new DisposableTracker();
      private readonly ControllerScrollingGameObject.Init controllerScrolling;

      public override Observable<LevelId> levelStart => _advancedPlayClick;
      private LevelInfoPanelBinding levelInfoPanel => backing.levelInfoPanel;
      private GasRefillPanelBinding gasRefillPanel => backing.gasRefillPanel;

      public Init(LevelSelectScreenAdvanced backing, IObserver<ScreenEvent> eventStream, WorldModel world, 
                  Camera canvasCamera, IRxVal<ScreenPosition> mouse) : base(backing) {
        this.backing = backing;
        this.world = world;
        controllerScrolling = new ControllerScrollingGameObject.Init(
          backing.controllerScrolling, canvasCamera, mouse, Option<UnityEngine.UI.CustomScrollRect>.None
        );
        // Tracked so that Dispose also disposes the scrolling helper.
        tracker.track(controllerScrolling);

        // Both panels start hidden so the screen opens on the plain level list.
        hidePanels();

        // events
        
        levelInfoPanel.playButton.uiClick().subscribe(tracker, _ => { 
          // The panels are hidden before the push, so they are already closed when levelStart
          // subscribers react.
          hidePanels(); _advancedPlayClick.push(selectedLevelId);
        });
        
        backing.levelSelectPanel.levelButtonClick.subscribe(tracker, levelId => {
          // This is a safety check to make sure level can be played even if screen
          // is opened too late etc.
          if (world.canPlayLevel(levelId)) showLevelInfoPanel(levelId);
        });
        
        // Either panel's close button hides both panels, because hidePanels closes each of them.
        levelInfoPanel.closeButton.uiClick().join(gasRefillPanel.closeButton.uiClick()).subscribe(
          tracker, _ => hidePanels()
        );

        // Each refill button maps to its own mode, and the merged stream becomes one
        // ScreenEventRefillClicked that carries the screen's analytics name.
        joinAll(
          gasRefillPanel.freeRefill.uiClick().map(_ => ScreenEventRefillClicked.Mode.Free),
          gasRefillPanel.buyRefill.uiClick().map(_ => ScreenEventRefillClicked.Mode.Buy),
          gasRefillPanel.watchVideo.uiClick().map(_ => ScreenEventRefillClicked.Mode.WatchAd)
        ).subscribe(tracker, mode => 
          eventStream.push(new ScreenEventRefillClicked(mode, this.analyticsScreenName()))
        );

        backing.refillButton.uiClick().subscribe(tracker, _ => showRefillPanel());
      }

      /// <summary>
      /// Fixes the element type so the params array is typed as refill-mode observables.
      /// </summary>
      static IObservable<ScreenEventRefillClicked.Mode> joinAll(
        params IObservable<ScreenEventRefillClicked.Mode>[] observables
      ) => ObservableOps.joinAll(observables);

      /// <summary>
      /// Hides the panels on every entry, so a panel left open on an earlier visit does not
      /// reappear.
      /// </summary>
      public override void onEnter() {
        base.onEnter();
        hidePanels();
        controllerScrolling.setEnabled(true);
      }

      /// <summary>
      /// Scrolling is switched off before the base disable runs, the reverse of onEnter, which
      /// enables it after the base call.
      /// </summary>
      public override void disable() {
        controllerScrolling.setEnabled(false);
        base.disable();
      }

      /// <summary>
      /// An open panel is closed and the back press counts as handled; when both panels are hidden
      /// it returns false and the press is not consumed here.
      /// </summary>
      public override bool handleBack() {
        if (levelInfoPanel.gameObject.activeSelf || gasRefillPanel.gameObject.activeSelf) {
          this.hidePanels();
          return true;
        }
        return false;
      }

      private void hidePanels() {
        levelInfoPanel.gameObject.SetActive(false);
        hideRefillPanel();
      }

      public void showLevelInfoPanel(LevelId levelId) {
        // Clearing both panels first keeps at most one of them visible.
        hidePanels();
        selectedLevelId = levelId;
        levelInfoPanel.gameObject.SetActive(true);
        levelInfoPanel.setLevel(levelId, world);
      }

      public void showRefillPanel() {
        hidePanels();
        gasRefillPanel.show();
      }

      public void hideRefillPanel() => gasRefillPanel.hide();

      /// <summary>
      /// Ends every subscription made in the constructor, together with the scrolling helper.
      /// </summary>
      public void Dispose() => tracker.Dispose();
    }
  }
}
