// The game's screens: what a screen is, how it is entered and left, and its events and tags.
using System;
using System.Collections.Immutable;
using Assets.Code.Screens.enums;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using InControl;
using UnityEngine;

namespace Assets.Code.Screens {
  /// <summary>
  /// What identifies a screen and the object it shows.
  /// </summary>
  public interface IScreen {
    ScreensEnum screenType { get; }
    string baseScreenName { get; }
    string nameSuffix { get; }
    GameObject gameObject { get; }
  }

  /// <summary>
  /// A screen the screen controller can enter, leave and send back presses to.
  /// </summary>
  public interface IUsableScreen : IScreen {
    bool backButtonEnabled { get; }
    bool recordInHistory { get; }
    bool useBackground { get; }
    ImmutableSortedSet<ScreenTag> tags { get; }
    /// <summary>
    /// The scene that goes with the screen, if any.
    /// </summary>
    Option<IScreenAssociatedScene> associatedScene { get; }
    Option<string> analyticsAdditionalData { get; }
    PlayerAction backAction { get; }
    // While true, the screen controller drops screen events.
    IRxVal<bool> blockScreenEvents { get; }
    void onEnter();
    void onLeave();
    /// <summary>
    /// True when the screen has dealt with the back press itself.
    /// </summary>
    bool handleBack();
  }

  public interface IStartScreen : IUsableScreen { }
  // Disposed when it leaves the history.
  public interface IEphemeralScreen : IUsableScreen, IDisposable { }

  /// <summary>
  /// A scene tied to a screen that can be hidden and shown again without unloading.
  /// </summary>
  public interface IScreenAssociatedScene {
    RuntimeSceneRef sceneRef { get; }
    void hide(ILog log);
    void unhide(ILog log);
  }

  /// <summary>
  /// Screen parts that need the world they show.
  /// </summary>
  public interface IWorldBoundedScreenElement { void init(Models.WorldModel world); }
  public interface IAdvancedScreenElement { void initAdvanced(Models.AdvancedGameModel model); }

  /// <summary>
  /// Tag sets are sorted, so they keep this declared order.
  /// </summary>
  public enum ScreenTag { Menu, Restart, Shop, Lottery, ScreenWithPuzzle }

  public abstract class ScreenEvent { }

  // The component that a screen's root object carries.
  public abstract class ScreenBehaviour : MonoBehaviour { }

  // A screen shows its object while entered and hides it when left.
  public abstract class DefaultScreen : IUsableScreen {
    /// <summary>
    /// One shared action for screens that have no back action.
    /// </summary>
    static readonly PlayerAction noBackAction = new PlayerAction("no back");
    /// <summary>
    /// Subclasses set this to make the controller drop screen events.
    /// </summary>
    protected readonly IRxRef<bool> _blockScreenEvents = RxRef.a(false);
    readonly Subject<Unit> becameActive = new Subject<Unit>();

    public ScreensEnum screenType { get; }
    public virtual string nameSuffix { get; }

    /// <summary>
    /// A null suffix leaves it out of the name given by ToString.
    /// </summary>
    protected DefaultScreen(ScreensEnum screenType, string nameSuffix = null) {
      this.screenType = screenType;
      this.nameSuffix = nameSuffix;
    }

    public abstract GameObject gameObject { get; }
    public virtual string baseScreenName => screenType.str();
    public virtual bool backButtonEnabled => true;
    public virtual bool recordInHistory => true;
    public virtual bool useBackground => true;
    public virtual ImmutableSortedSet<ScreenTag> tags => ImmutableSortedSet<ScreenTag>.Empty;
    public virtual Option<IScreenAssociatedScene> associatedScene => Option<IScreenAssociatedScene>.None;
    public virtual Option<string> analyticsAdditionalData => Option<string>.None;
    public virtual PlayerAction backAction => noBackAction;
    public IRxVal<bool> blockScreenEvents => _blockScreenEvents;
    // Pushes each time the screen is entered.
    public IObservable<Unit> onBecomeActiveObs => becameActive;

    /// <summary>
    /// Only notifies onBecomeActiveObs and does not activate gameObject, so an override that skips
    /// the base call silences that stream.
    /// </summary>
    public virtual void onEnter() => becameActive.push(F.unit);
    public virtual void onLeave() => disable();
    /// <summary>
    /// The check skips an object that is missing or already destroyed.
    /// </summary>
    public virtual void disable() { if (gameObject) gameObject.SetActive(false); }
    /// <summary>
    /// By default back presses are left to the controller.
    /// </summary>
    public virtual bool handleBack() => false;

    /// <summary>
    /// With a suffix, it follows the screen type after a space.
    /// </summary>
    public override string ToString() =>
      nameSuffix == null ? $"{GetType().Name}({screenType})" : $"{GetType().Name}({screenType} {nameSuffix})";
  }

  // A screen that is another screen with some parts changed.
  public abstract class ForwardedScreen<A> : IUsableScreen where A : IUsableScreen {
    /// <summary>
    /// The screen every member passes through to unless overridden.
    /// </summary>
    protected readonly A backing;

    protected ForwardedScreen(A backing) { this.backing = backing; }

    /// <summary>
    /// Each member delegates to backing, so a subclass overrides only what it changes.
    /// </summary>
    public virtual ScreensEnum screenType => backing.screenType;
    public virtual string baseScreenName => backing.baseScreenName;
    public virtual string nameSuffix => backing.nameSuffix;
    public virtual GameObject gameObject => backing.gameObject;
    public virtual bool backButtonEnabled => backing.backButtonEnabled;
    public virtual bool recordInHistory => backing.recordInHistory;
    public virtual bool useBackground => backing.useBackground;
    public virtual ImmutableSortedSet<ScreenTag> tags => backing.tags;
    public virtual Option<IScreenAssociatedScene> associatedScene => backing.associatedScene;
    public virtual Option<string> analyticsAdditionalData => backing.analyticsAdditionalData;
    public virtual PlayerAction backAction => backing.backAction;
    public virtual IRxVal<bool> blockScreenEvents => backing.blockScreenEvents;
    /// <summary>
    /// Entering and leaving run the backing screen's own steps, so its object is shown and hidden
    /// as before.
    /// </summary>
    public virtual void onEnter() => backing.onEnter();
    public virtual void onLeave() => backing.onLeave();
    public virtual bool handleBack() => backing.handleBack();

    /// <summary>
    /// Wraps the backing screen's own name.
    /// </summary>
    public override string ToString() => $"{GetType().Name}({backing})";
  }
}
