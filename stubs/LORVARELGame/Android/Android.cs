// Stand-in for the maker's game framework (com.beltelor.LORVARELGame.Android and utilities.packetzoom): Android-only helpers that have nothing to do here.
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Android {
  public class AndroidPermissionAskerExplanations {
    public static Either<string, AndroidPermissionAskerExplanations> loadFromResource() =>
      new AndroidPermissionAskerExplanations();
  }
}

namespace com.beltelor.LORVARELGame.utilities.packetzoom {
  // The network accelerator SDK; there is no Android device, so it only logs.
  public static class PZAndroid {
    public static void EnableDebugLogs() => UnityEngine.Debug.Log("[PZAndroid] debug logs on");
    public static void Init(string appId, string apiKey) => UnityEngine.Debug.Log($"[PZAndroid] init {appId}: no Android device");
  }
}
