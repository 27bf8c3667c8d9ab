/*
 * Runs the screen shown after all levels are finished, turning its button clicks into events on a
 * shared screen event stream. Init binds to a FinishedAllLevelsScreen: close pushes a home event,
 * while the more-apps and try buttons push a more-games event that carries the Init itself.
 * Entering plays the optional sound before the base enter logic runs.
 */
using Assets.Code.Screens.Events;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Data;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Platform;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens.MoreGames {
  public class FinishedAllLevelsScreen : ScreenBehaviour {
    [SerializeField] UIClickForwarder tryButton;
    [SerializeField] UIClickForwarder moreAppsButton;
    [SerializeField] UIClickForwarder closeButton;

    public class Init : DefaultScreen {
      private readonly FinishedAllLevelsScreen backing;
      private readonly Option<SoundInfo> finishedAllLevelSound;

      public Init(FinishedAllLevelsScreen backing, IObserver<ScreenEvent> eventStream, Option<SoundInfo> finishedAllLevelSound) : base(enums.ScreensEnum.FinishedAllLevels) {
        this.backing = backing;
        this.finishedAllLevelSound = finishedAllLevelSound;
        // Subscriptions are tied to the screen's GameObject, so they last as long as that object
        // does.
        backing.closeButton.onClick.subscribe(backing.gameObject, _ => eventStream.push(ScreenEventHomeClicked.instance));

        // Both click streams are joined, so either button produces the same more-games event.
        backing.moreAppsButton.onClick
          .join(backing.tryButton.onClick)
          .subscribe(backing.gameObject, _ => eventStream.push(new ScreenEventMoreGamesClicked(this)));
      }

      /// <summary>
      /// The back button is disabled, so only the on-screen buttons can leave this screen.
      /// </summary>
      public override bool backButtonEnabled => false;
      public override GameObject gameObject => backing.gameObject;

      public override void onEnter() {
        finishedAllLevelSound.playIfSet();
        base.onEnter();
      }
    }
  }
}
