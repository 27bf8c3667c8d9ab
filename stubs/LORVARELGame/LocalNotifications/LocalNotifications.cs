// Stand-in for the maker's game framework (com.beltelor.LORVARELGame.LocalNotifications): local notifications kept in a list.
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.LocalNotifications {
  public readonly struct LocalNotificationId {
    public readonly int id;
    public LocalNotificationId(int id) { this.id = id; }
    public override string ToString() => $"LocalNotificationId({id})";
  }

  // A notification's title and text, as a scene sets them.
  [Serializable]
  public class NotificationTexts {
    public string title, text;
    public NotificationTexts() { }
    public NotificationTexts(string title, string text) { this.title = title; this.text = text; }
    public override string ToString() => $"NotificationTexts({title}, {text})";
  }

  public class NotificationBasicParams {
    public readonly string title, text;
    public readonly Option<LocalNotificationId> id;
    public readonly IDictionary<string, string> userData;
    public readonly Option<string> smallIcon;

    public NotificationBasicParams(
      string title, string text, Option<LocalNotificationId> id, IDictionary<string, string> userData, Option<string> smallIcon
    ) {
      this.title = title; this.text = text; this.id = id; this.userData = userData; this.smallIcon = smallIcon;
    }
  }

  public class Notification {
    public readonly int id;
    public readonly IDictionary<string, string> userData;
    public Notification(int id, IDictionary<string, string> userData) { this.id = id; this.userData = userData; }
    public string asString() => $"Notification({id}, {string.Join(", ", userData.Select(kv => $"{kv.Key}={kv.Value}"))})";
  }

  public interface ILocalNotifications {
    com.beltelor.LORVARELLib.Reactive.IObservable<Notification> receivedNotifications { get; }
    void schedule(Duration after, NotificationBasicParams ps);
    void cancelNotification(LocalNotificationId id);
    void cancelAll();
  }

  public class ScheduledNotification {
    public readonly DateTime at;
    public readonly NotificationBasicParams ps;
    public ScheduledNotification(DateTime at, NotificationBasicParams ps) { this.at = at; this.ps = ps; }
  }

  // Notifications are only kept in a list: no device shows them, so none is ever received.
  public class LocalNotifications : ILocalNotifications {
    public readonly List<ScheduledNotification> scheduled = new List<ScheduledNotification>();
    readonly Subject<Notification> received = new Subject<Notification>();
    public com.beltelor.LORVARELLib.Reactive.IObservable<Notification> receivedNotifications => received;

    public static ILocalNotifications createInstance() => new LocalNotifications();

    public void schedule(Duration after, NotificationBasicParams ps) {
      foreach (var id in ps.id) cancelNotification(id);
      scheduled.Add(new ScheduledNotification(DateTime.Now + after.toTimeSpan, ps));
    }

    public void cancelNotification(LocalNotificationId id) =>
      scheduled.RemoveAll(n => n.ps.id.fold(false, i => i.id == id.id));

    public void cancelAll() => scheduled.Clear();
  }

  public class AE_LocalNotificationScheduled : AE_Params {
    public AE_LocalNotificationScheduled(LocalNotificationId id, DateTime at, IDictionary<string, string> userData)
      : base("local_notification_scheduled", "id", id.id, "at", at) { }
  }

  public class AE_LocalNotificationOpened : AE_Params {
    public AE_LocalNotificationOpened(LocalNotificationId id, DateTime at, IDictionary<string, string> userData)
      : base("local_notification_opened", "id", id.id, "at", at) { }
  }
}
