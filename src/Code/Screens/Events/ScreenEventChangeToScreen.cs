/*
 * Defines the event objects that screens send when the user acts: a request to switch to a given
 * screen, click events that carry no data, a refill request with its mode and screen name, and a
 * back click that carries a set of tags. Data-free click events have private constructors and one
 * static instance each, so every kind has exactly one object that can be compared by reference.
 * ScreenEventBackClicked is the exception: its constructor is public, and default_ is only one
 * shared instance.
 */
namespace Assets.Code.Screens.Events {
  public class ScreenEventChangeToScreen : ScreenEvent {
    public readonly IUsableScreen screen;

    public ScreenEventChangeToScreen(IUsableScreen screen) {
      this.screen = screen;
    }

    /// <summary>
    /// Embeds the target screen's own ToString, so a log line shows which screen was requested.
    /// </summary>
    public override string ToString() => $"{nameof(ScreenEventChangeToScreen)}({screen})";
  }

  public abstract class ScreenEventSimpleButtonClicked : ScreenEvent {
    /// <summary>
    /// Uses the runtime type name, so every subclass logs as, for example,
    /// "[ScreenEventHomeClicked]" without overriding this.
    /// </summary>
    public override string ToString() => $"[{GetType().Name}]";
  }

  public class ScreenEventRestartClicked : ScreenEventSimpleButtonClicked {
    /// <summary>
    /// The private constructor means the static instance below is the only object of this type.
    /// </summary>
    ScreenEventRestartClicked() {}
    public static readonly ScreenEventRestartClicked instance = new ScreenEventRestartClicked();
  }

  public class ScreenEventBuyBoxClicked : ScreenEventSimpleButtonClicked {
    ScreenEventBuyBoxClicked() {}
    public static readonly ScreenEventBuyBoxClicked instance = new ScreenEventBuyBoxClicked();
  }

  public class ScreenEventNeedMoreCoins : ScreenEventSimpleButtonClicked {
    ScreenEventNeedMoreCoins() { }
    public static readonly ScreenEventNeedMoreCoins instance = new ScreenEventNeedMoreCoins();
  }

  public class ScreenEventRefillClicked : ScreenEvent {
    public readonly Mode mode;
    public readonly string analyticsScreenName;

    public ScreenEventRefillClicked(Mode mode, string analyticsScreenName) {
      this.mode = mode;
      this.analyticsScreenName = analyticsScreenName;
    }

    public override string ToString() => $"{nameof(ScreenEventRefillClicked)}[" +
                                         $"{nameof(mode)}: {mode}, " +
                                         $"{nameof(analyticsScreenName)}: {analyticsScreenName}" +
                                         "]";

    /// <summary>
    /// The three ways a refill can be requested, carried as the mode of the event.
    /// </summary>
    public enum Mode {
      Free,
      Buy,
      WatchAd
    }
  }

  public class ScreenEventCarSelectClicked : ScreenEventSimpleButtonClicked {
    ScreenEventCarSelectClicked() { }
    public static readonly ScreenEventCarSelectClicked instance = new ScreenEventCarSelectClicked();
  }

  public class ScreenEventBackClicked : ScreenEventSimpleButtonClicked {
    public readonly System.Collections.Immutable.ImmutableSortedSet<ScreenTag> skipIfContainsAnyOfTheseTags;

    /// <summary>
    /// The constructor is public, unlike the sibling click events, so each back click can carry its
    /// own tag set. The inherited ToString prints only the class name, so the tags do not appear in
    /// logs.
    /// </summary>
    public ScreenEventBackClicked(System.Collections.Immutable.ImmutableSortedSet<ScreenTag> skipIfContainsAnyOfTheseTags)
      => this.skipIfContainsAnyOfTheseTags = skipIfContainsAnyOfTheseTags;

    /// <summary>
    /// Shared instance with an empty tag set, for back clicks that name no tags.
    /// </summary>
    public static readonly ScreenEventBackClicked default_ =
      new ScreenEventBackClicked(System.Collections.Immutable.ImmutableSortedSet<ScreenTag>.Empty);
  }

  public class ScreenEventNextLevelClicked : ScreenEventSimpleButtonClicked {
    ScreenEventNextLevelClicked() { }
    public static readonly ScreenEventNextLevelClicked instance = new ScreenEventNextLevelClicked();
  }

  public class ScreenEventHomeClicked : ScreenEventSimpleButtonClicked {
    ScreenEventHomeClicked() {}
    public static readonly ScreenEventHomeClicked instance = new ScreenEventHomeClicked();
  }

  public class ScreenEventContinueClicked : ScreenEventSimpleButtonClicked {
    ScreenEventContinueClicked() {}
    public static readonly ScreenEventContinueClicked instance = new ScreenEventContinueClicked();
  }
}
