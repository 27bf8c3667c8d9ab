// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes that the host registers and loads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine.SceneManagement {
  public enum LoadSceneMode { Single, Additive }

  internal sealed class SceneData {
    public string name, path; public int buildIndex, handle; public Action build; public bool isLoaded;
  }

  public struct Scene : IEquatable<Scene> {
    internal SceneData d;
    internal Scene(SceneData d) { this.d = d; }
    public string name => d?.name;
    public string path => d?.path;
    public int buildIndex => d?.buildIndex ?? -1;
    public int handle => d?.handle ?? 0;
    public bool isLoaded => d != null && d.isLoaded;
    public bool IsValid() => d != null;
    public GameObject[] GetRootGameObjects() { var s = this; return Host.roots.Where(r => r && r._scene == s).ToArray(); }
    public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(GetRootGameObjects()); }
    public static bool operator ==(Scene a, Scene b) => a.d == b.d;
    public static bool operator !=(Scene a, Scene b) => a.d != b.d;
    public bool Equals(Scene o) => d == o.d;
    public override bool Equals(object o) => o is Scene s && s.d == d;
    public override int GetHashCode() => handle;
    public override string ToString() => name;
  }

  public static class SceneManager {
    static readonly List<SceneData> registered = new List<SceneData>();
    static readonly List<Scene> loaded = new List<Scene>();
    static readonly List<(SceneData def, LoadSceneMode mode, AsyncOperation op)> queue = new List<(SceneData, LoadSceneMode, AsyncOperation)>();
    static Scene active, building;
    static int nextHandle;
    internal static Scene dontDestroyOnLoadScene;
    internal static Scene buildScene => building.IsValid() ? building : active;

    internal static void reset() {
      registered.Clear(); loaded.Clear(); queue.Clear(); building = default;
      active = newScene(new SceneData { name = "", path = "", buildIndex = -1 });
      loaded.Add(active);
      dontDestroyOnLoadScene = newScene(new SceneData { name = "DontDestroyOnLoad", path = "", buildIndex = -1 });
    }
    static SceneManager() => reset();
    static Scene newScene(SceneData def) => new Scene(new SceneData {
      name = def.name, path = def.path, buildIndex = def.buildIndex, build = def.build, handle = ++nextHandle, isLoaded = true
    });
    internal static void register(string name, Action build) => registered.Add(new SceneData {
      name = Path.GetFileNameWithoutExtension(name), path = name, buildIndex = registered.Count, build = build
    });
    static SceneData find(string nameOrPath) =>
      registered.FirstOrDefault(s => s.path == nameOrPath || s.name == nameOrPath || s.name == Path.GetFileNameWithoutExtension(nameOrPath))
      ?? throw new ArgumentException($"Scene '{nameOrPath}' couldn't be loaded because it has not been registered");
    static SceneData find(int index) =>
      index >= 0 && index < registered.Count ? registered[index] : throw new ArgumentException($"Scene with build index {index} is not registered");

    public static int sceneCount => loaded.Count;
    public static Scene GetActiveScene() => active;
    public static Scene GetSceneAt(int i) => loaded[i];
    /// <summary>
    /// Matches a loaded scene by its full path or by its file name; Unity's GetSceneByPath matches
    /// the path only.
    /// </summary>
    public static Scene GetSceneByPath(string path) => loaded.FirstOrDefault(s => s.path == path || s.name == Path.GetFileNameWithoutExtension(path));

    public static void MoveGameObjectToScene(GameObject go, Scene scene) {
      if (go.transform.parent != null || !scene.isLoaded) throw new ArgumentException("Only root objects can move to a loaded scene");
      go._scene = scene;
    }
    public static void LoadScene(string name, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(name, mode);
    public static void LoadScene(int index, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(index, mode);
    public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode = LoadSceneMode.Single) => enqueue(find(name), mode);
    public static AsyncOperation LoadSceneAsync(int index, LoadSceneMode mode = LoadSceneMode.Single) => enqueue(find(index), mode);
    static AsyncOperation enqueue(SceneData def, LoadSceneMode mode) {
      var op = new AsyncOperation();
      queue.Add((def, mode, op));
      return op;
    }
    public static AsyncOperation UnloadSceneAsync(string nameOrPath) => UnloadSceneAsync(GetSceneByPath(nameOrPath));
    /// <summary>
    /// Unlike Unity, which unloads a scene over the following frames, this stub destroys the
    /// scene's root objects at once and returns an operation that has already finished.
    /// </summary>
    public static AsyncOperation UnloadSceneAsync(Scene s) {
      if (!s.isLoaded || loaded.Count <= 1) return null;
      unload(s);
      if (active == s) active = loaded[0];
      var op = new AsyncOperation(); op.finish(); return op;
    }
    static void unload(Scene s) {
      foreach (var r in s.GetRootGameObjects()) Host.destroyNow(r);
      s.d.isLoaded = false;
      loaded.Remove(s);
    }

    internal static void processLoads() {
      while (queue.Count > 0) {
        var (def, mode, op) = queue[0];
        if (!op.allowSceneActivation) { op.progress = 0.9f; return; }
        queue.RemoveAt(0);
        if (mode == LoadSceneMode.Single) foreach (var s in loaded.ToArray()) unload(s);
        var scene = newScene(def);
        loaded.Add(scene);
        if (mode == LoadSceneMode.Single) active = scene;
        building = scene;
        try { Host.build(() => def.build?.Invoke()); } finally { building = default; }
        op.finish();
      }
    }
  }
}
