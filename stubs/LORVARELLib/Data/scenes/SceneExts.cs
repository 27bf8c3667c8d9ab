// Stand-in for the maker's library (com.beltelor.LORVARELLib.Data.scenes): looking up components in a loaded scene.
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace com.beltelor.LORVARELLib.Data.scenes {
  public static class SceneExts {
    // The first A on the scene's root objects.
    public static Either<ErrorMsg, A> findComponentOnRootGameObjects<A>(this Scene scene) where A : Component {
      foreach (var go in scene.GetRootGameObjects()) {
        var a = go.GetComponent<A>();
        if (a) return new Either<ErrorMsg, A>(a);
      }
      return new Either<ErrorMsg, A>(new ErrorMsg($"Couldn't find {typeof(A)} on the root objects of scene '{scene.name}'"));
    }
  }
}
