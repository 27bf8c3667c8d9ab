/*
 * Drives screen navigation: a history stack records visited screens, and a reactive active-screen
 * value mirrors its top after every change. Each change to the active screen turns on its
 * GameObject, calls onEnter and sends a screen-view event to analytics. The stack shows and hides
 * the scenes tied to screens as they are pushed, and it unloads scenes once no screen left in the
 * stack uses them. Every frame, the controller checks Escape and the active screen's back action,
 * which lead into the same back handling as a back click from the UI.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Screens;
using Assets.Code.Screens.Dialog;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELGame.Analytics;
using InControl;
using UnityEngine;
using com.beltelor.LORVARELLib.Logger;

namespace Assets.Code.Screens {
  public class ScreenController {
    private readonly HistoryStack stack;
    readonly IDisposableTracker tracker = new DisposableTracker();

    /// <summary>
    /// Always holds the stack's top screen, because every method that changes the stack assigns
    /// stack.current here straight afterwards.
    /// </summary>
    readonly IRxRef<IUsableScreen> _active;
    public readonly Subject<ScreenEvent> eventStream;
    public IRxVal<IUsableScreen> active { get { return _active; } }

    public delegate bool IgnoreBackClicks();
    readonly IgnoreBackClicks ignoreBackPresses;
    readonly ILog log;

    public ScreenController(
      LORVARELAnalytics analytics, 
      Subject<ScreenEvent> eventStream, 
      IgnoreBackClicks ignoreBackPresses = null,
      ILog _log = null
    ) {
      this.eventStream = eventStream;
      this.ignoreBackPresses = ignoreBackPresses ?? (() => false);
      log = (_log ?? Log.d).withScope("ScreenController");
      // The stack is never empty: it starts with a placeholder screen that is left out of history,
      // so the first real screen replaces it.
      stack = new HistoryStack(new InitialScreen());
      _active = RxRef.a(stack.current);
      // Each assignment of a new screen runs this handler, which is the only place screens are
      // activated, entered and reported.
      _active.subscribe(tracker, s => {
        if (log.isDebug()) log.debug("active = " +s.analyticsScreenName());  
        s.gameObject.SetActive(true);
        s.onEnter();
        analytics.report(new AE_ScreenView(s.analyticsScreenName()));
      });
      ASync.EveryFrame(update);
    }

    bool update() {
      // Escape and the active screen's own backAction both lead to the same path as a UI back
      // click.
      if (Input.GetKeyDown(KeyCode.Escape) || active.value.backAction.WasPressed) {
        userClickedBack();
      }
      return true;
    }

    public void userClickedBack() {
      // Short-circuit order matters: an open modal dialog gets the press first, then the ignore
      // callback, then the screen itself. Only when none of them takes it is the history popped,
      // and never below the last remaining screen.
      if (!ModalDialog.handleBack() && !ignoreBackPresses() && !_active.value.handleBack() &&
          stack.size != 1)
        back();
    }

    public void back() {
      // Once matches at index 1, so exactly one screen is popped.
      stack.pop(HistoryStack.Once.instance, log);
      _active.value = stack.current;
    }

    public void backTo(IUsableScreen screen) => backByPredicate(new HistoryStack.ToScreen(screen));
    public void backToTags(ImmutableSortedSet<ScreenTag> tags) => backByPredicate(new HistoryStack.ToTaggedScreen(tags));
    public void backSkippingTagged(ImmutableSortedSet<ScreenTag> skipIfHasAnyOfTheseTags) => backByPredicate(new HistoryStack.SkippingTaggedScreens(skipIfHasAnyOfTheseTags));

    void backByPredicate(HistoryStack.PopPredicate predicate) {
      stack.pop(predicate, log);
      _active.value = stack.current;
    }

    public void goToNextScreen(IUsableScreen newScreen) {
      if (newScreen == _active.value) {
        stack.logStackState(log, Log.Level.ERROR, "Trying to go to same screen!");
      }
      else {
        // onLeave runs before the stack changes. When the current screen is not recorded in
        // history, such as the initial placeholder, it is replaced and cleaned up instead of kept
        // beneath the new one.
        stack.current.onLeave();
        if (stack.current.recordInHistory) stack.push(newScreen, log);
        else stack.replace(newScreen, log);
        _active.value = newScreen;
      }
    }

    class InitialScreen : DefaultScreen {
      public override GameObject gameObject { get; }

      public InitialScreen() : base(ScreensEnum.Loading, null) {
        this.gameObject = new GameObject("InitialScreen");
      }

      public override bool backButtonEnabled => false;
      public override bool recordInHistory => false;

      /// <summary>
      /// Leaving the placeholder destroys the GameObject it created, since it is replaced and never
      /// returned to.
      /// </summary>
      public override void onLeave() {
        UnityEngine.Object.Destroy(gameObject);
      }
    }

    class HistoryStack {
      /// <summary>
      /// The index counts from the top of the stack (0 is the current screen), and the first
      /// matching index equals the number of screens that pop removes.
      /// </summary>
      public interface PopPredicate { bool matches(uint currentScreenIndex, IUsableScreen screen); }

      /// <summary> Pops once regardless of tags. </summary>
      public class Once : PopPredicate {
        public static readonly Once instance = new Once();
        private Once() {}
        public bool matches(uint currentScreenIndex, IUsableScreen screen) => currentScreenIndex == 1;

        public override string ToString() => "Once";
      }

      /// <summary> Pop until we reach a specific screen. </summary>
      public class ToScreen : PopPredicate {
        private readonly IUsableScreen screen;
        public ToScreen(IUsableScreen screen) { this.screen = screen; }
        /// <summary>
        /// The parameter shadows the field, so this compares the visited screen with the target. It
        /// can match at index 0, and in that case nothing is popped.
        /// </summary>
        public bool matches(uint currentScreenIndex, IUsableScreen screen) => screen == this.screen;

        public override string ToString() => $"{nameof(ToScreen)}({screen})";
      }

      public abstract class TaggedScreenBase : PopPredicate {
        private readonly ImmutableSortedSet<ScreenTag> tags;
        private readonly bool shouldMatchTag;

        protected TaggedScreenBase(ImmutableSortedSet<ScreenTag> tags, bool shouldMatchTag) {
          this.tags = tags;
          this.shouldMatchTag = shouldMatchTag;
        }

        public bool matches(uint currentScreenIndex, IUsableScreen screen) =>
          currentScreenIndex != 0 && screen.tags.Overlaps(tags) == shouldMatchTag;

        public override string ToString() => $"{nameof(ToTaggedScreen)}({tags.mkStringEnum(", ", "[", "]")})";
      }
      
      /// <summary> Pop until we reach a screen with one of these tags. </summary>
      public class ToTaggedScreen : TaggedScreenBase {
        public ToTaggedScreen(ImmutableSortedSet<ScreenTag> tags) : base(tags, true) { }
      }

      /// <summary> Pop if not having any of the tags. </summary>
      public class SkippingTaggedScreens : TaggedScreenBase {
        public SkippingTaggedScreens(ImmutableSortedSet<ScreenTag> tags) : base(tags, false) { }
      }
      
      /// <summary> Top of the stack, we merely peek on it. </summary>
      public IUsableScreen current => stack.Peek();
      public int size => stack.Count;

      /// <summary>
      /// Stack&lt;T&gt; enumerates from the most recently pushed screen down, which the index
      /// search in pop relies on.
      /// </summary>
      readonly Stack<IUsableScreen> stack = new Stack<IUsableScreen>();

      public HistoryStack(IUsableScreen current) {
        stack.Push(current);
      }

      public void push(IUsableScreen newScreen, ILog log) {
        if (log.isDebug()) logStackState(log, Log.Level.DEBUG, 
          $"Pushing to top of history stack, {nameof(newScreen)}={newScreen}");

        var oldScreen = stack.Peek();

        // The old screen stays on the stack, so its scenes are only hidden, not unloaded, and only
        // when the new screen's scenes differ.
        if (oldScreen.associatedScene != newScreen.associatedScene) {
          foreach (var oldScene in oldScreen.associatedScene) {
            oldScene.hide(log);
          }
        }

        stack.Push(newScreen);
        setupScreen(newScreen, log);
      }

      public void replace(IUsableScreen newScreen, ILog log) {
        var loadedSceneCount = getLoadedSceneCount(log);
        if (log.isDebug())
          logStackState(log, Log.Level.DEBUG,
                        $"Replacing top of history stack, {nameof(newScreen)}={newScreen}, " +
                        $"{nameof(loadedSceneCount)}={loadedSceneCount}");

        // The old screen is popped before cleanup so its own entry does not count as a user of its
        // scenes, and the new one is pushed first so a scene it shares with the old one stays loaded.
        var oldScreen = stack.Pop();
        stack.Push(newScreen);
        cleanupScreen(oldScreen, ref loadedSceneCount, log);
        setupScreen(newScreen, log);
      }

      public void pop(PopPredicate predicate, ILog log) {
        var loadedSceneCount = getLoadedSceneCount(log);
        if (log.isDebug()) logStackState(log, Log.Level.DEBUG,
                                         $"Popping history stack, {nameof(predicate)}={predicate}, " +
                                         $"{nameof(loadedSceneCount)}={loadedSceneCount}");

        // Find correct index in stack
        uint idx = 0;
        foreach (var screen in stack) {
          if (predicate.matches(idx, screen)) {
            break;
          }
          idx++;
        }
        // With no match, idx equals Count. Stepping back one pops everything except the bottom
        // screen.
        if (idx == stack.Count) { // Found none!
          logStackState(log, Log.Level.ERROR,
                        $"Unable to find a screen in stack by {predicate}! Going back to first screen.");
          idx--;
        }

        // At idx 0 nothing is popped, but the current screen's scenes are still unhidden below.
        if (idx != 0) current.onLeave();
        else {
          logStackState(log, Log.Level.ERROR, $"Trying to go back to same screen with {predicate}!");
        }

        for (int _ = 0; _ < idx; _++) {
          var oldScreen = stack.Pop();
          cleanupScreen(oldScreen, ref loadedSceneCount, log);
        }

        // After popping, the revealed screen's scenes are unhidden. Activating the screen itself
        // is left to the caller's assignment to _active.
        var currentScreen = stack.Peek();
        setupScreen(currentScreen, log);
      }

      string debugStackState => stack.Select(a => a.analyticsScreenName()).mkStringEnum(", ", "[", "]");

      public void logStackState(ILog log, Log.Level level, string message) =>
        log.log(level, message + "\n" +
                      $"Current stack state is: {debugStackState}");

      static int getLoadedSceneCount(ILog log) {
        var loadedSceneCount = UnityEngine.SceneManagement.SceneManager.sceneCount;
        if (loadedSceneCount == 0) log.error("WTF Unity, we have 0 loaded scenes!");
        return loadedSceneCount;
      }

      void cleanupScreen(
        IUsableScreen oldScreen, 
        ref int loadedSceneCount, 
        ILog log
      ) {
        // Dispose ephemeral screen
        foreach (var ephemeralScreen in F.opt(oldScreen as IEphemeralScreen)) ephemeralScreen.Dispose();

        // Cleanup old scene
        foreach (var oldScene in oldScreen.associatedScene) {
          // A scene stays loaded while any screen still on the stack holds the same scene object,
          // compared by reference.
          var inUse = 
            stack.collect(s => s.associatedScene)
              .Any(s => ReferenceEquals(s, oldScene));
          if (!inUse) {
            // Root objects are turned off first so the scene disappears at once, even though
            // unloading is asynchronous.
            foreach (var go in UnityEngine.SceneManagement.SceneManager
              .GetSceneByPath(oldScene.sceneRef.scenePath).GetRootGameObjects()) go.SetActive(false);

            // Unity cannot deal with 0 loaded scenes.
            if (loadedSceneCount == 1) {
              if (log.isDebug()) log.debug("Unloading last scene by loading empty scene");
              UnityEngine.SceneManagement.SceneManager.LoadScene(GeneratedBuildInfo.emptyScene);
            }
            else {
              if (log.isDebug()) log.debug($"Unloading scene {oldScene.sceneRef.scenePath}, " +
                                           $"current loaded scenes = {loadedSceneCount}");
              UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(oldScene.sceneRef.scenePath);
              // The count is passed by ref and tracked by hand, so later cleanups in the same pop
              // see earlier unloads without re-reading sceneCount. Example: with 3 loaded,
              // unloading two unused scenes goes 3→2→1, and a third would load the empty scene.
              loadedSceneCount--;
            }
          }
        }
      }

      static void setupScreen(IUsableScreen currentScreen, ILog log) {
        foreach (var scene in currentScreen.associatedScene) {
          if (log.isDebug()) log.debug($"Setting up associated scene {scene} for {currentScreen}");
          scene.unhide(log);
        }
      }
    }

  }
}
