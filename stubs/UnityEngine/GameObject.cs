// Stand-in for the Unity engine (UnityEngine): GameObject, which holds components and its active state.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine {
  public sealed class GameObject : Object {
    internal readonly List<Component> components = new List<Component>();
    internal bool _activeSelf = true, live;
    internal Scene _scene;
    /// <summary>
    /// Any string is accepted as a tag, and CompareTag only compares strings, while Unity gives an
    /// error for a tag that is not defined in the project.
    /// </summary>
    public string tag { get; set; } = "Untagged";
    public int layer { get; set; }

    public GameObject() : this("New Game Object") { }
    public GameObject(string name) : this(name, new Type[0]) { }
    /// <summary>
    /// Inside Host.prefab, register leaves the object unregistered, so it is in no scene and gets
    /// no messages. Unity always puts a new object into the active scene.
    /// </summary>
    public GameObject(string name, params Type[] components) : this(name, false) {
      Host.register(this);
      foreach (var t in components) AddComponent(t);
    }
    internal GameObject(string name, bool unregistered) {
      this.name = name;
      attach(new Transform());
    }
    internal void attach(Component c) { c._gameObject = this; components.Add(c); }

    public Transform transform => (Transform)components[0];
    public GameObject gameObject => this;
    public Scene scene => transform.root.gameObject._scene;
    public bool activeSelf => _activeSelf;
    public bool activeInHierarchy => this && _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public void SetActive(bool value) => Host.setActive(this, value);
    public bool CompareTag(string tag) => this.tag == tag;

    public Component AddComponent(Type t) => Host.addComponent(this, t);
    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

    public Component GetComponent(Type t) => components.FirstOrDefault(c => t.IsInstanceOfType(c) && c);
    public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
    public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);
    public Component[] GetComponents(Type t) => components.Where(c => t.IsInstanceOfType(c) && c).ToArray();
    public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
    public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

    internal IEnumerable<GameObject> selfAndDescendants(bool includeInactive) {
      if (!includeInactive && !activeInHierarchy) yield break;
      yield return this;
      foreach (var child in transform.children.ToArray())
        foreach (var go in child.gameObject.selfAndDescendants(includeInactive)) yield return go;
    }
    public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) =>
      selfAndDescendants(includeInactive).SelectMany(go => go.GetComponents(t)).ToArray();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
      GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
    public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
    public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) {
      results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive));
    }
    public Component GetComponentInChildren(Type t, bool includeInactive = false) =>
      GetComponentsInChildren(t, includeInactive).FirstOrDefault();
    public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
    public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
    internal IEnumerable<GameObject> selfAndAncestors() {
      for (var t = transform; t != null; t = t.parent) yield return t.gameObject;
    }
    public Component[] GetComponentsInParent(Type t, bool includeInactive = false) =>
      selfAndAncestors().Where(go => includeInactive || go.activeInHierarchy).SelectMany(go => go.GetComponents(t)).ToArray();
    public T[] GetComponentsInParent<T>(bool includeInactive = false) => GetComponentsInParent(typeof(T), includeInactive).Cast<T>().ToArray();
    public T[] GetComponentsInParent<T>() => GetComponentsInParent<T>(false);
    public Component GetComponentInParent(Type t, bool includeInactive = false) => GetComponentsInParent(t, includeInactive).FirstOrDefault();
    public T GetComponentInParent<T>(bool includeInactive = false) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
    public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

    public static GameObject Find(string name) {
      if (name.Contains('/')) {
        var parts = name.TrimStart('/').Split('/');
        foreach (var root in Host.allObjects().Where(g => g.transform.parent == null && g.activeInHierarchy && g.name == parts[0])) {
          if (parts.Length == 1) return root;
          var t = root.transform.Find(string.Join("/", parts.Skip(1)));
          if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
        }
        return null;
      }
      return Host.allObjects().FirstOrDefault(g => g.activeInHierarchy && g.name == name);
    }
  }
}
