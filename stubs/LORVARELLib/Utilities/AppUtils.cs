// Stand-in for the maker's library (com.beltelor.LORVARELLib.Utilities): the platform the app runs as.
using UnityEngine;

namespace com.beltelor.LORVARELLib.Utilities {
  public enum AppTargetPlatform : byte { Android, iOS, Desktop }

  public static class AppUtils {
    public static AppTargetPlatform targetPlatform =>
      Application.platform == RuntimePlatform.IPhonePlayer ? AppTargetPlatform.iOS
      : Application.platform == RuntimePlatform.Android ? AppTargetPlatform.Android
      : AppTargetPlatform.Desktop;
  }
}
