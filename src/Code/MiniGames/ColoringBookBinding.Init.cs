/*
 * Builds the coloring-book mini-game screen, with one button per colorable image of which only the
 * button at a saved index is unlocked. A click loads that image's scene additively and, once it
 * has loaded, pushes a change to its coloring screen. A flag set on the click and cleared when
 * this screen is entered keeps a second click from loading a second scene.
 */
using System.Collections.Immutable;
using Assets.Code.Screens;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine.SceneManagement;

namespace Assets.Code.MiniGames {
  public partial class ColoringBookBinding {
    public class Init : DefaultScreen {
      private readonly ColoringBookBinding backing;
      private bool coloringScreenActive;

      public Init(
        ColoringBookBinding backing, IObserver<ScreenEvent> eventStream, 
        RuntimeSceneRef sceneRef, MiniGamesScreen.Init.SetupMiniGameLockableButtonFn setupButtonFn
      ) : base(ScreensEnum.MiniGameColoringBook, null) {
        this.backing = backing;
        var colorableImages = backing._colorableImages.ToImmutableArray().toNonEmpty().get;

        associatedScene = F.some<IScreenAssociatedScene>(new ScreenAssociatedScene(sceneRef));

        var rnd = Rng.now;
        // The index is saved per player, and its default is drawn at random within the images'
        // index range. For example, with 4 images a first run may store 2, and only button 2 is
        // unlocked from then on.
        var index = PrefVal.player.integer(
          "mini-games-unlocked-coloring-image-index", rnd.nextIntInRange(colorableImages.a.indexRange(), ref rnd), 
          unlockEverything: true
        );

        for (var i = 0; i < colorableImages.a.Length; i++) {
          var images = colorableImages.a[i];
          // The lock state is read once here, so a later change to the saved index does not relock
          // these buttons.
          setupButtonFn(
            images.button, lockEnabled: index.value != i, analyticsScreenName: this.analyticsScreenName(),
            run: () => {
              if (coloringScreenActive) return;
              coloringScreenActive = true;
              var future = images.sceneRef.load(LoadSceneMode.Additive);
              future.onComplete(binding => eventStream.push(new ScreenEventChangeToScreen(
                new ColoringScreenBinding.Init(binding, images.sceneRef)
              )));
            }
          );
        }
      }

      public override Option<IScreenAssociatedScene> associatedScene { get; }
      public override bool useBackground => false;

      public override void onEnter() {
        base.onEnter();
        // Allows a click again once the player is back on this screen.
        coloringScreenActive = false;
      }

      public override UnityEngine.GameObject gameObject => backing.gameObject;
    }
  }
}
