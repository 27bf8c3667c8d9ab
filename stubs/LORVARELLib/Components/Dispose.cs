// Stand-in for the maker's library (com.beltelor.LORVARELLib.Components.dispose): a GameObject's tracker, disposed when the object is destroyed.
using com.beltelor.LORVARELLib.dispose;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Components.dispose {
  public class GameObjectDisposeTracker : MonoBehaviour {
    public readonly DisposableTracker tracker = new DisposableTracker();
    void OnDestroy() => tracker.Dispose();
  }

  public static class GameObjectDisposeTrackerExts {
    public static IDisposableTracker asDisposableTracker(this GameObject go) {
      var t = go.GetComponent<GameObjectDisposeTracker>();
      return (t ? t : go.AddComponent<GameObjectDisposeTracker>()).tracker;
    }
  }
}
