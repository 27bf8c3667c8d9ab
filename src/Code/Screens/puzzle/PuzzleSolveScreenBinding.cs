/*
 * Binds the puzzle solve screen that lives in an additively loaded scene. Init builds a
 * PuzzleSolveBinding.Init for the given puzzle box with no prior part states. It subscribes to
 * puzzle completion so that the next and retry buttons are shown only while the puzzle is
 * completed. Dispose unsubscribes first and then disposes the solve binding.
 */
using Assets.Code.MiniGames;
using Assets.Code.Screens.enums;
using Assets.modules.puzzle;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;
using UnityEngine.SceneManagement;
using static com.beltelor.LORVARELLib.Functional.F;

namespace Assets.Code.Screens.puzzle {
  public class PuzzleSolveScreenBinding : ScreenBehaviour {
    [SerializeField, NotNull] private PuzzleSolveBinding puzzleSolveBinding;
    [SerializeField, NotNull] private MiniGameSelectButton nextButton;

    public class Init : DefaultScreen, IDisposable, IEphemeralScreen {
      private readonly ISubscription subscription;
      private readonly PuzzleSolveBinding.Init init;
      private readonly PuzzleSolveScreenBinding backing;
      public override Option<IScreenAssociatedScene> associatedScene { get; }
      public override bool useBackground => false;
      /// <summary>
      /// Exposed so PuzzleSelectionScreenBinding can wire the button to load the following puzzle.
      /// </summary>
      public MiniGameSelectButton nextButton => backing.nextButton;

      public Init(PuzzleSolveScreenBinding backing, PuzzleBox puzzleBox, RuntimeSceneRef sceneRef) : base(ScreensEnum.PuzzleSolve) {
        this.backing = backing;
        associatedScene = some((IScreenAssociatedScene)new ScreenAssociatedScene(sceneRef));

        // Passing none means no previous per-part state is restored.
        init = new PuzzleSolveBinding.Init(
          backing.puzzleSolveBinding, puzzleBox, none<Dictionary<Point2D, IRxRef<PuzzleSolveBinding.PartState>>>()
        );

        // The no-op tracker does not own the subscription, so it is kept in a field and released
        // in Dispose.
        subscription = init.puzzleCompletionRx.subscribe(
            NoOpDisposableTracker.instance, puzzleCompleted => {
              // Visibility follows every emitted value, so both buttons are hidden again whenever
              // completion becomes false.
              backing.nextButton.gameObject.SetActive(puzzleCompleted);
              init.retryButton.gameObject.SetActive(puzzleCompleted);
            }
          );
      }

      public override GameObject gameObject => backing.gameObject;

      public void Dispose() {
        subscription.unsubscribe();
        init.Dispose();
      }
    }
  }

  [Serializable]
  public class PuzzleSolveScreenRef : RuntimeSceneRefWithComponent<PuzzleSolveScreenBinding> { }
}
