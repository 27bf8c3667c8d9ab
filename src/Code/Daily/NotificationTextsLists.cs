using System;
using System.Collections.Generic;
using com.beltelor.TLPGame.LocalNotifications;
using com.beltelor.TLPLib.Extensions;
using com.beltelor.TLPLib.Logger;
using com.beltelor.TLPLib.validations;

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
