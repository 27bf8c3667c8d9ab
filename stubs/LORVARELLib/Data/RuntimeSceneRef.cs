// Stand-in for the maker's library (com.beltelor.LORVARELLib.Data): references to scenes that are loaded at run time.
using System;
using System.IO;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data.scenes;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace com.beltelor.LORVARELLib.Data {
  [Serializable] public class RuntimeSceneRef {
    [SerializeField] string _scenePath;
    public string scenePath => _scenePath;
    public string sceneName => Path.GetFileNameWithoutExtension(_scenePath);
    public override string ToString() => $"Scene({_scenePath})";
  }

  // A scene whose root objects hold an A.
  [Serializable] public class RuntimeSceneRefWithComponent<A> : RuntimeSceneRef where A : Component {
    // Completes with the A of the loaded scene.
    public Future<A> load(LoadSceneMode mode = LoadSceneMode.Single) {
      var future = Future<A>.async(out var promise);
      SceneManager.LoadSceneAsync(scenePath, mode).completed += _ =>
        promise.complete(SceneManager.GetSceneByPath(scenePath).findComponentOnRootGameObjects<A>().rightOrThrow);
      return future;
    }
  }
}
