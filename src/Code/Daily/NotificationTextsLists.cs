/*
 * Picks a random title and a random text for a local notification, choosing the two independently
 * from serialized lists. If anything throws, such as an empty list, it logs the error and returns
 * the caller's defaults.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELGame.LocalNotifications;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.validations;

namespace Assets.Code.Daily {
  [Serializable]
  public class NotificationTextsLists {
    [UnityEngine.SerializeField, NonEmpty]
    List<string> titles, texts;
    
    public NotificationTexts randomLocalNotificationText(
      string defaultTitle, string defaultText
    ) {
      try {
        var title = titles.random().getOrThrow($"{nameof(WorldBinding)}#{nameof(titles)} is empty!");
        var text = texts.random().getOrThrow($"{nameof(WorldBinding)}#{nameof(texts)} is empty!");
        return new NotificationTexts(title, text);
      }
      catch (Exception e) {
        Log.d.error(e);
        return new NotificationTexts(defaultTitle, defaultText);
      }
    }
  }
}
