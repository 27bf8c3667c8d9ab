/*
 * Drives the puzzle selection screen, where each serialized entry pairs a puzzle box, a preview
 * image and a button that opens a solve scene. Init copies each puzzle's texture into its image
 * and reads a stored index, seeding it with a random index on first use. It then sets up every
 * button, passing true for each index except the stored one. A click loads the solve scene
 * additively and switches to it. That screen's next button goes back and loads the following
 * puzzle, wrapping around.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.MiniGames;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.modules.puzzle;
using JetBrains.Annotations;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using com.beltelor.LORVARELLib.validations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using static com.beltelor.LORVARELLib.Functional.F;

namespace Assets.Code.Screens.puzzle {
  public class PuzzleSelectionScreenBinding : ScreenBehaviour {
    [SerializeField, NotNull, NonEmpty, FormerlySerializedAs("puzzleButtons")]
    private PuzzleSelectionButton[] _puzzleButtons;
    
    [Serializable]
    private class PuzzleSelectionButton {
      [SerializeField, NotNull]
      private PuzzleBox _puzzle;
      public PuzzleBox puzzles => _puzzle;
      [SerializeField, NotNull]
      private RawImage _image;
      public RawImage image => _image;

      [SerializeField, NotNull]
      private MiniGameButtonWithPuzzleSolveScreenRef _puzzleSolve;
      public MiniGameButtonWithPuzzleSolveScreenRef puzzleSolve => _puzzleSolve;
    }

    private MiniGameButtonWithPuzzleSolveScreenRef[] __puzzleButtons;
    /// <summary>
    /// Built lazily on first access and cached, so later changes to _puzzleButtons are not
    /// reflected.
    /// </summary>
    public MiniGameButtonWithPuzzleSolveScreenRef[] puzzleButtons =>
      __puzzleButtons ?? (__puzzleButtons = _puzzleButtons.Select(psb => psb.puzzleSolve).ToArray());

    [Serializable]
    public class MiniGameButtonWithPuzzleSolveScreenRef :
      MiniGameButtonWithRuntimeSceneRef<PuzzleSolveScreenRef> { }
    
    public sealed class Init : DefaultScreen, IScreen {
      private readonly PuzzleSelectionScreenBinding backing;
      private readonly com.beltelor.LORVARELLib.Reactive.IObserver<ScreenEvent> eventStream;
      public override Option<IScreenAssociatedScene> associatedScene { get; }
      private readonly MiniGamesScreen.Init.SetupMiniGameLockableButtonFn setupButtonFn;
      private bool puzzleSolveScreenActive;

      public override bool useBackground => false;
      public Init(
        PuzzleSelectionScreenBinding backing, com.beltelor.LORVARELLib.Reactive.IObserver<ScreenEvent> eventStream, RuntimeSceneRef sceneRef,
        LoadingCoverBinding.Init loading, MiniGamesScreen.Init.SetupMiniGameLockableButtonFn setupButtonFn
      ) : base(ScreensEnum.MiniGamePuzzle) {
        this.backing = backing;
        this.eventStream = eventStream;
        associatedScene = some((IScreenAssociatedScene) new ScreenAssociatedScene(sceneRef));
        this.setupButtonFn = setupButtonFn;

        // toNonEmpty().get relies on the array being non-empty; puzzles.a holds the same entries
        // as _puzzleButtons.
        var puzzles = backing._puzzleButtons.ToImmutableArray().toNonEmpty().get;
        foreach (var btn in backing._puzzleButtons) {
          btn.image.texture = btn.puzzles.texture;
        }

        // The random index within the array's range is the default passed to the stored
        // preference.
        var rngNow = Rng.now;
        var unlockedPuzzleIndex = PrefVal.player.integer(
          "mini-games-unlocked-puzzle-index",
          rngNow.nextIntInRange(puzzles.a.indexRange(), ref rngNow)
        );
        for (var i = 0; i < puzzles.a.Length; i++) {
          // ReSharper disable once AccessToModifiedClosure
          var idx = i;
          var btn = puzzles.a[idx];
          setupButtonFn(
            btn.puzzleSolve.button, unlockedPuzzleIndex.value != idx,
            this.analyticsScreenName(), () => {
              // Blocks a second tap from loading another solve scene until onEnter clears the
              // flag.
              if (puzzleSolveScreenActive) return;
              puzzleSolveScreenActive = true;
              loadPuzzleSolveScreen(btn, idx, loading);
            }
          );
        }
      }

      /// <summary>
      /// The loading cover is shown before the scene load and finished after the new screen has
      /// been pushed.
      /// </summary>
      private void loadPuzzleSolveScreen(PuzzleSelectionButton scene, int idx, LoadingCoverBinding.Init loading) {
        loading.startedLoading(false);
        scene.puzzleSolve.sceneRef.load(UnityEngine.SceneManagement.LoadSceneMode.Additive)
          .onComplete(binding => {
            var puzzleSolveScreen = new PuzzleSolveScreenBinding.Init(binding, scene.puzzles, scene.puzzleSolve.sceneRef);
            eventStream.push(new ScreenEventChangeToScreen(puzzleSolveScreen));
            loading.finishedLoading();
            // The next button always gets true, unlike the selection buttons, which depend on the
            // stored index.
            setupButtonFn(
              puzzleSolveScreen.nextButton, true, this.analyticsScreenName(),
              () => {
                // Going back is pushed first, then the next puzzle's scene is loaded with the same
                // steps.
                eventStream.push(ScreenEventBackClicked.default_);
                // modPositive wraps the index; with four puzzles, index 3 goes to 0.
                var nextIdx = MathUtils.modPositive(idx + 1, backing._puzzleButtons.Length);
                if (Log.d.isDebug()) Log.d.debug($"Loading next puzzle: current={idx}, next={nextIdx}, total={backing._puzzleButtons.Length}");
                loadPuzzleSolveScreen(backing._puzzleButtons[nextIdx], nextIdx, loading);
              }
            );
          });
      }

      public override GameObject gameObject => backing.gameObject;
      public override void onEnter() {
        base.onEnter();
        // Reset on every entry, so returning from a solve screen allows a new selection.
        puzzleSolveScreenActive = false;
      }
    }
  }

  [Serializable]
  public class PuzzleSelectionSceneRef : RuntimeSceneRefWithComponent<PuzzleSelectionScreenBinding> { }
}
