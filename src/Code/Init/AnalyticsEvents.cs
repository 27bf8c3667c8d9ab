/*
 * Defines analytics event objects that each render themselves for up to three back ends: Google
 * Analytics events, Firebase parameter maps whose values are a string, long or double, and Flurry
 * maps of strings. Constructors only store readonly fields, and every conversion is built on
 * demand from them. Base classes build the shared parameters, and subclasses call the base method,
 * then chain further addAnd calls for their own keys. Each event's name comes from its eventName
 * property.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Android.Bindings.com.google.firebase.analytics;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Data.typeclasses;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using static com.beltelor.LORVARELLib.Extensions.IDictionaryExts;

namespace Assets.Code.Init {
  /// <summary>
  /// Base for unlock events. It records the payment method, whether the unlock succeeded, the price
  /// and the item name. Subclasses supply the event name and append an item-specific key to both
  /// parameter maps.
  /// </summary>
  public abstract class AE_UnlockedByUser : IConvertableToGAEvent, IFirebaseEvent, IFlurryEvent {
    public readonly string     name;
    public readonly Method     method;
    public readonly bool       successful;
    public readonly int        price;

    public enum Method : byte {
      Coins, RewardedAd
    }

    /// <summary>
    /// Gives each Method the lowercase text used in all three formats. A Method value with no case
    /// here makes every conversion of that event throw ArgumentOutOfRangeException.
    /// </summary>
    public static class Method_ {
      public static readonly Str<Method> str = Str.a<Method>(m => {
        switch (m) {
          case Method.Coins: return "coins";
          case Method.RewardedAd: return "rewarded";
          default:
            throw new System.ArgumentOutOfRangeException(nameof(m), m, null);
        }
      });
    }

    public AE_UnlockedByUser(bool successful, int price, Method method, string name) {
      this.successful = successful;
      this.price = price;
      this.method = method;
      this.name = name;
    }

    public abstract string eventName { get; }

    /// <summary>
    /// The action joins the method text and the outcome, for example RewardedAd with successful
    /// false gives "rewarded failure". The item name goes into the label.
    /// </summary>
    public GAEvent toGA() => new GAEvent(
      eventName, $"{Str.s(method, Method_.str)} {(successful ? "success" : "failure")}", label: name
    );

    /// <summary>
    /// The price is widened to long for Firebase, and Flurry gets it as text. Subclasses call this
    /// and append their own keys after method, successful and price.
    /// </summary>
    public virtual IDictionary<string, OneOf<string, long, double>> firebaseParams() =>
      FirebaseEvent.createEmptyParams().
        addAnd("method", Str.s(method, Method_.str).firebaseParam()).
        addAnd("successful", Str.s(successful).firebaseParam()).
        addAnd("price", price.toLong().firebaseParam());

    public virtual IDictionary<string, string> flurryParams() =>
      FlurryEvent.createEmptyParams().
        addAnd("method", Str.s(method, Method_.str)).
        addAnd("successful", Str.s(successful)).
        addAnd("price", Str.s(price));
  }

  public class AE_CarUnlockedByUser : AE_UnlockedByUser {
    /// <summary>
    /// Sent to Firebase as whole milliseconds in a long, but to Flurry as the Duration's Str text,
    /// so the two back ends see different units.
    /// </summary>
    private readonly Duration timeRemaining;

    public AE_CarUnlockedByUser(
      bool successful, Duration timeRemaining, int price, Method method, string name
    ) : base(successful, price, method, name) {
      this.timeRemaining = timeRemaining;
    }

    public override string eventName => "car_unlocked_by_user";

    /// <summary>
    /// The item name is repeated here as car_name, on top of the GA label set in the base class.
    /// </summary>
    public override IDictionary<string, OneOf<string, long, double>> firebaseParams() =>
      base.firebaseParams()
      .addAnd("car_name", name.firebaseParam())
      .addAnd("time_remaining", timeRemaining.millis.toLong().firebaseParam());

    public override IDictionary<string, string> flurryParams() =>
      base.flurryParams()
      .addAnd("car_name", name)
      .addAnd("time_remaining", Str.s(timeRemaining));
  }

  public class AE_PartUnlockedByUser : AE_UnlockedByUser {
    public AE_PartUnlockedByUser(bool successful, int price, Method method, string name) :
      base(successful, price, method, name) {
    }

    public override string eventName => "part_unlocked_by_user";

    /// <summary>
    /// The item name is repeated as part_id in both parameter maps.
    /// </summary>
    public override IDictionary<string, OneOf<string, long, double>> firebaseParams() =>
      base.firebaseParams()
      .addAnd("part_id", name.firebaseParam());

    public override IDictionary<string, string> flurryParams() =>
      base.flurryParams()
      .addAnd("part_id", name);
  }
  
  /// <summary>
  /// Purchase outcome keyed by analyticsId. Unlike the unlock events, success is rendered with
  /// bool.ToString, giving "True" or "False".
  /// </summary>
  public class AE_IAPPurchase : IConvertableToGAEvent, IFirebaseEvent, IFlurryEvent {
    public readonly string analyticsId;
    public readonly bool success;
    public string eventName => "iap_purchase";

    public AE_IAPPurchase(string analyticsId, bool success) {
      this.analyticsId = analyticsId;
      this.success = success;
    }

    public GAEvent toGA() => new GAEvent(
      this.eventName, this.success ? "success" : "failure", label: this.analyticsId
    );

    public IDictionary<string, OneOf<string, long, double>> firebaseParams() =>
      FirebaseEvent.createEmptyParams().
      addAnd("id", this.analyticsId.firebaseParam()).
      addAnd("success", this.success.ToString().firebaseParam());

    public IDictionary<string, string> flurryParams() =>
      FlurryEvent.createEmptyParams().
      addAnd("id", this.analyticsId).
      addAnd("success", this.success.ToString());
  }

  public class AE_RVWatchedForWorld : IConvertableToGAEvent, IFirebaseEvent, IFlurryEvent {
    public readonly string worldName;
    
    public string eventName => "rv_watched_for_world";
    
    public AE_RVWatchedForWorld(string worldName) {
      this.worldName = worldName;
    }
    
    /// <summary>
    /// Passes a null action, so the world name in the label is the only detail GA receives.
    /// </summary>
    public GAEvent toGA() => new GAEvent(
      this.eventName, null, label: this.worldName
    );

    public IDictionary<string, OneOf<string, long, double>> firebaseParams() =>
      FirebaseEvent.createEmptyParams().
      addAnd("world_name", this.worldName.firebaseParam());

    public IDictionary<string, string> flurryParams() =>
      FlurryEvent.createEmptyParams().
      addAnd("world_name", this.worldName);
  }

  public class AE_OnTrigger : IConvertableToGAEvent, IFirebaseEvent, IFlurryEvent {
    public readonly string action;
    public readonly string label;
    public string eventName => "on_trigger";

    public AE_OnTrigger(string action, string label) {
      this.action = action;
      this.label = label;
    }

    /// <summary>
    /// Action and label are passed by position, with no named label argument.
    /// </summary>
    public GAEvent toGA() => new GAEvent(this.eventName, this.action, this.label);

    public IDictionary<string, OneOf<string, long, double>> firebaseParams() =>
      FirebaseEvent.createEmptyParams().
      addAnd("action", this.action.firebaseParam()).
      addAnd("label", this.label.firebaseParam());

    public IDictionary<string, string> flurryParams() =>
      FlurryEvent.createEmptyParams().
      addAnd("action", this.action).
      addAnd("label", this.label);
  }

  /// <summary>
  /// Base for level events. It implements no GA interface itself, so each subclass picks its own:
  /// one GA event for a start, a sequence for a finish. Both maps start with the level key.
  /// </summary>
  public abstract class AE_LevelEvent : INamedAnalyticsEvent, IFirebaseEvent, IFlurryEvent {
    public readonly string levelLabel;

    protected AE_LevelEvent(string levelLabel) {
      this.levelLabel = levelLabel;
    }

    public abstract string eventName { get; }

    public virtual IDictionary<string, OneOf<string, long, double>> firebaseParams() =>
      FirebaseEvent.createEmptyParams().addAnd("level", levelLabel.firebaseParam());

    public virtual IDictionary<string, string> flurryParams() =>
      FlurryEvent.createEmptyParams().addAnd("level", levelLabel);
  }

  public class AE_LevelStarted : AE_LevelEvent, IConvertableToGAEvent {
    public AE_LevelStarted(string levelLabel) : base(levelLabel) { }
    public override string eventName => "level_started";

    public GAEvent toGA() => new GAEvent(
      this.eventName, "Started", label: this.levelLabel
    );
  }

  /// <summary>
  /// Implements the plural GA interface because one finished level expands to two or three GA
  /// events.
  /// </summary>
  public class AE_LevelFinished : AE_LevelEvent, IConvertableToGAEvents {
    public readonly bool won;
    public readonly float averageFPS;
    public readonly Option<int> triesUntilFirstCompletion;

    public AE_LevelFinished(
      string levelLabel, bool won, float averageFps, Option<int> triesUntilFirstCompletion
    ) : base(levelLabel) {
      this.won = won;
      this.averageFPS = averageFps;
      this.triesUntilFirstCompletion = triesUntilFirstCompletion;
    }

    public override string eventName => "level_finished";

    /// <summary>
    /// Always yields the won or lost event and the FPS-bucket event. The tries event appears
    /// between them only when a count is present.
    /// </summary>
    public IEnumerable<GAEvent> toGA() {
      var result = ImmutableList.Create(new GAEvent(
        this.eventName, this.won ? "Won" : "Lost", label: this.levelLabel
      ));

      // Iterating the Option runs the body once when a value is present and never when it is
      // empty.
      foreach (var tries in triesUntilFirstCompletion) {
        result = result.Add(new GAEvent(
          this.eventName, $"tries_till_first_completion {this.levelLabel}",
          label: tries.ToString()
        ));
      }

      // Truncates to an int, then rounds down to a multiple of five through integer division. For
      // example, 47.8 becomes 47, then 9, then 45, giving the label "45-50".
      var fps = (int)averageFPS;
      fps /= 5;
      fps *= 5;
      result = result.Add(new GAEvent(
        this.eventName, $"avg_fps {this.levelLabel}",
        label: $"{fps}-{fps + 5}"
      ));
      return result;
    }

    /// <summary>
    /// Firebase gets the raw FPS as a double, not the GA bucket. The optional try count is mapped
    /// to a long parameter, and an empty Option stays empty.
    /// </summary>
    public override IDictionary<string, OneOf<string, long, double>> firebaseParams() =>
      base.firebaseParams()
      .addAnd("won", won.ToString().firebaseParam())
      .addAnd("average_fps", FirebaseEvent.param((double) averageFPS))
      .addOptAnd(
        "tries_for_1st_completion",
        this.triesUntilFirstCompletion.map<OneOf<string, long, double>>(
          a => FirebaseEvent.param((long) a)
        )
      );

    /// <summary>
    /// The key for the try count differs from Firebase's "tries_for_1st_completion", so the two
    /// back ends report it under different names. FPS is sent as the float's ToString text.
    /// </summary>
    public override IDictionary<string, string> flurryParams() =>
      base.flurryParams()
      .addAnd("won", won.ToString())
      .addAnd("average_fps", averageFPS.ToString())
      .addOptAnd("tries_until_first_completion", this.triesUntilFirstCompletion.map(a => a.ToString()));
  }

  /// <summary>
  /// Records whether the parental gate was passed. GA gets "Success" or "Failed" as the action with
  /// no label, and the maps carry the bool's ToString text.
  /// </summary>
  public class AE_ParentalGate : IConvertableToGAEvent, IFirebaseEvent, IFlurryEvent {
    public readonly bool passed;
    public string eventName => "parental_gate";

    public AE_ParentalGate(bool passed) {
      this.passed = passed;
    }

    public GAEvent toGA() => new GAEvent(
      this.eventName, this.passed ? "Success" : "Failed"
    );

    public IDictionary<string, OneOf<string, long, double>> firebaseParams() =>
      FirebaseEvent.createEmptyParams().
      addAnd("passed", this.passed.ToString().firebaseParam());

    public IDictionary<string, string> flurryParams() =>
      FlurryEvent.createEmptyParams().
      addAnd("passed", this.passed.ToString());
  }
}
