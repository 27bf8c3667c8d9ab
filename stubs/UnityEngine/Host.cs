// Stand-in for the Unity engine (UnityEngine): the host API that runs the player loop for the player program and tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
  public static partial class Host {
    public const float frameTime = 1 / 60f;
    internal static readonly List<GameObject> roots = new List<GameObject>();
    static readonly List<Coroutine> coroutines = new List<Coroutine>();
    static readonly List<(Object obj, float time)> toDestroy = new List<(Object, float)>();
    static int prefabDepth, deferDepth;
    static readonly List<GameObject> deferred = new List<GameObject>();
    /// <summary>Exceptions that messages and coroutines threw (logged and swallowed, as Unity does).</summary>
    public static readonly List<Exception> exceptions = new List<Exception>();
    public static event Action onFixedUpdate, onUpdate, onLateUpdate, onReset;

    public static IEnumerable<GameObject> allObjects() =>
      roots.ToArray().SelectMany(r => r.selfAndDescendants(true)).Where(g => g);

    /// <summary>Quits (OnApplicationQuit, then every object is destroyed) and starts again: no scenes, Time at 0, empty PlayerPrefs,
    /// then `saved` writes what earlier sessions left in PlayerPrefs, before the start reads them.</summary>
    public static void reset(Action saved = null) {
      foreach (var b in allObjects().Where(g => g.live).SelectMany(g => g.components.OfType<Behaviour>()).ToList()) call(b, "OnApplicationQuit");
      for (int i = 0; i < 3 && roots.Count > 0; i++) foreach (var r in roots.ToArray()) destroyNow(r);
      roots.Clear(); coroutines.Clear(); toDestroy.Clear(); deferred.Clear(); exceptions.Clear();
      prefabDepth = deferDepth = 0;
      SceneManager.reset(); Time.reset(); PlayerPrefs.reset(); Random.reset(); Resources.reset(); Application.reset();
      saved?.Invoke();
      onReset?.Invoke();
    }

    /// <summary>Builds objects whose Awake/OnEnable wait until `build` returns, as when a scene loads.</summary>
    public static void build(Action build) {
      deferDepth++;
      try { build(); } finally { deferDepth--; }
      if (deferDepth == 0) {
        var gos = deferred.ToArray(); deferred.Clear();
        foreach (var go in gos) if (go && go.live && go.activeInHierarchy) activate(go);
      }
    }
    /// <summary>Makes a prefab: an object outside every scene that gets no messages; Instantiate copies it.</summary>
    public static GameObject prefab(string name, Action<GameObject> build = null) {
      prefabDepth++;
      try { var go = new GameObject(name); build?.Invoke(go); return go; } finally { prefabDepth--; }
    }

    /// <summary>Registers a scene (a name or an "Assets/.../name.unity" path); `build` creates its root objects when it loads.
    /// Build indexes follow the order of registration.</summary>
    public static void registerScene(string name, Action build) => SceneManager.register(name, build);

    public static void step(int frames = 1) { for (int i = 0; i < frames; i++) frame(); }
    public static void stepSeconds(float seconds) => step((int)Math.Ceiling(seconds / frameTime - 1e-3));

    static void frame() {
      Time.advance();
      SceneManager.processLoads();
      startPass();
      // No physics step runs between these passes. This loop also sets no cap such as Unity's
      // maximum delta time, so it runs fixed steps until fixedTime catches up with time.
      while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f && Time.fixedDeltaTime > 0) {
        Time.inFixedTimeStep = true;
        Time.fixedTime += Time.fixedDeltaTime;
        forBehaviours(true, b => call(b, "FixedUpdate"));
        guard(onFixedUpdate);
        runCoroutines(Coroutine.Wait.Fixed);
        Time.inFixedTimeStep = false;
      }
      startPass();
      forBehaviours(true, b => call(b, "Update"));
      guard(onUpdate);
      runCoroutines(Coroutine.Wait.Frame);
      forBehaviours(true, b => call(b, "LateUpdate"));
      guard(onLateUpdate);
      // Unity resumes these coroutines after rendering, and nothing is rendered here, so they run
      // right after LateUpdate.
      runCoroutines(Coroutine.Wait.EndOfFrame);
      var due = toDestroy.Where(d => d.time <= Time.time).ToList();
      toDestroy.RemoveAll(d => d.time <= Time.time);
      foreach (var d in due) destroyNow(d.obj);
    }
    static void guard(Action a) {
      if (a == null) return;
      foreach (Action h in a.GetInvocationList()) try { h(); } catch (Exception e) { logException(e); }
    }
    static void startPass() => forBehaviours(false, b => { b.started = true; call(b, "Start"); });
    static void forBehaviours(bool started, Action<Behaviour> act) {
      var list = allObjects().Where(g => g.live && g.activeInHierarchy)
        .SelectMany(g => g.components.OfType<Behaviour>()).Where(b => b.enabledCalled && b.started == started).ToList();
      foreach (var b in list) if (b && b.enabledCalled && b.started == started) act(b);
    }

    // --- messages ---
    static readonly Dictionary<(Type, string), MethodInfo[]> methods = new Dictionary<(Type, string), MethodInfo[]>();
    static readonly Dictionary<(Type, string, int), MethodInfo> byArgs = new Dictionary<(Type, string, int), MethodInfo>();
    internal static MethodInfo findMethod(Type t, string name, int args) {
      if (!byArgs.TryGetValue((t, name, args), out var m))
        byArgs[(t, name, args)] = m = findMethods(t, name).FirstOrDefault(x => x.GetParameters().Length == args);
      return m;
    }
    static MethodInfo[] findMethods(Type t, string name) {
      if (methods.TryGetValue((t, name), out var r)) return r;
      var res = new List<MethodInfo>();
      for (var c = t; c != null && c != typeof(Object); c = c.BaseType)
        foreach (var m in c.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
          if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1
            && !res.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition() || sameSignature(o, m))) res.Add(m);
      return methods[(t, name)] = res.ToArray();
    }
    static bool sameSignature(MethodInfo a, MethodInfo b) =>
      a.GetParameters().Select(p => p.ParameterType).SequenceEqual(b.GetParameters().Select(p => p.ParameterType));
    internal static void call(object target, string name) {
      var m = findMethod(target.GetType(), name, 0);
      if (m != null) invoke(m, target, null);
    }
    internal static object invoke(MethodInfo m, object target, object[] args) {
      try {
        var r = m.Invoke(target, args);
        if (r is IEnumerator e && target is MonoBehaviour mb) startCoroutine(mb, e);
        return r;
      }
      catch (TargetInvocationException e) { logException(e.InnerException); return null; }
    }
    internal static void logException(Exception e) { exceptions.Add(e); Debug.LogException(e); }

    /// <summary>Delivers a message to every component of `go` that has a method of that name (with the argument, or none).</summary>
    public static void send(GameObject go, string message, object arg = null) {
      if (!go) return;
      foreach (var c in go.components.ToArray()) {
        if (!c) continue;
        var ms = findMethods(c.GetType(), message);
        var m = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && (arg == null || x.GetParameters()[0].ParameterType.IsInstanceOfType(arg)))
          ?? ms.FirstOrDefault(x => x.GetParameters().Length == 0);
        if (m != null) invoke(m, c, m.GetParameters().Length == 1 ? new[] { arg } : null);
      }
    }

    // --- object life ---
    internal static void register(GameObject go) {
      go.live = prefabDepth == 0;
      if (!go.live) return;
      go._scene = SceneManager.buildScene;
      roots.Add(go);
      activate(go);
    }
    internal static void root(GameObject go, Scene scene) {
      if (!go.live || roots.Contains(go)) return;
      go._scene = scene.IsValid() ? scene : SceneManager.buildScene;
      roots.Add(go);
    }
    internal static int rootIndex(GameObject go) => roots.Where(r => r._scene == go._scene).ToList().IndexOf(go);

    static void activate(GameObject go) {
      if (!go.live) return;
      if (deferDepth > 0) { if (!deferred.Contains(go)) deferred.Add(go); return; }
      foreach (var g in go.selfAndDescendants(false).ToArray())
        foreach (var b in g.components.OfType<Behaviour>().ToArray()) enable(b);
    }
    static void enable(Behaviour b) {
      if (!b || !b.gameObject.live || !b.gameObject.activeInHierarchy) return;
      if (!b.awoken) { b.awoken = true; call(b, "Awake"); }
      if (b && b._enabled && !b.enabledCalled && b.gameObject.activeInHierarchy) { b.enabledCalled = true; call(b, "OnEnable"); }
    }
    static void disable(Behaviour b) {
      if (!b.enabledCalled) return;
      b.enabledCalled = false;
      call(b, "OnDisable");
    }
    static void deactivate(GameObject go) {
      foreach (var g in go.selfAndDescendants(true).ToArray()) {
        foreach (var b in g.components.OfType<Behaviour>().ToArray()) disable(b);
        coroutines.RemoveAll(c => c.owner && c.owner.gameObject == g && c.stop());
      }
    }
    internal static void setActive(GameObject go, bool value) {
      var was = go.activeInHierarchy;
      go._activeSelf = value;
      activeChanged(go, was);
    }
    internal static void activeChanged(GameObject go, bool was) {
      if (!go.live) return;
      var now = go.activeInHierarchy;
      if (now && !was) activate(go); else if (!now && was) deactivate(go);
    }
    internal static void setEnabled(Behaviour b, bool value) {
      if (b._enabled == value) return;
      b._enabled = value;
      if (!b.gameObject || !b.gameObject.live || !b.gameObject.activeInHierarchy) return;
      if (!value) disable(b); else if (deferDepth > 0) activate(b.gameObject); else enable(b);
    }

    internal static Component addComponent(GameObject go, Type t) {
      foreach (RequireComponent r in t.GetCustomAttributes(typeof(RequireComponent), true))
        foreach (var req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
          if (req != null && !go.GetComponent(req) && !req.IsAbstract) addComponent(go, req);
      if (typeof(Transform).IsAssignableFrom(t)) {
        if (go.transform.GetType() == t) return go.transform;
        replaceTransform(go, (Transform)Activator.CreateInstance(t, true));
        return go.transform;
      }
      var c = (Component)Activator.CreateInstance(t, true);
      go.attach(c);
      if (c is Behaviour b && go.live && go.activeInHierarchy) { if (deferDepth > 0) activate(go); else enable(b); }
      return c;
    }
    static void replaceTransform(GameObject go, Transform n) {
      var o = go.transform;
      n._gameObject = go; n._parent = o._parent; n.children.AddRange(o.children);
      n.localPosition = o.localPosition; n.localRotation = o.localRotation; n.localScale = o.localScale;
      foreach (var c in n.children) c._parent = n;
      if (o._parent != null) o._parent.children[o._parent.children.IndexOf(o)] = n;
      go.components[0] = n;
      o.destroyed = true;
    }

    internal static void destroyLater(Object obj, float t) {
      if (obj is object && !obj.destroyed) toDestroy.Add((obj, Time.time + t));
    }
    internal static void destroyNow(Object obj) {
      if (obj is null || obj.destroyed) return;
      if (obj is GameObject go) {
        var all = go.selfAndDescendants(true).ToArray();
        if (go.live && go.activeInHierarchy) deactivate(go);
        foreach (var g in all)
          foreach (var b in g.components.OfType<Behaviour>().ToArray()) if (b.awoken) call(b, "OnDestroy");
        foreach (var g in all) { foreach (var c in g.components) c.destroyed = true; g.destroyed = true; }
        go.transform._parent?.children.Remove(go.transform);
        roots.Remove(go);
      } else if (obj is Transform tr) {
        // Destroying a Transform here destroys its whole object, while Unity refuses to destroy a
        // Transform and logs an error.
        destroyNow(tr.gameObject);
      } else if (obj is Component c) {
        if (c is Behaviour b) { disable(b); coroutines.RemoveAll(co => co.owner == b && co.stop()); if (b.awoken) call(b, "OnDestroy"); }
        c.destroyed = true;
        c.gameObject?.components.Remove(c);
      } else {
        if (obj is ScriptableObject) { call(obj, "OnDisable"); call(obj, "OnDestroy"); }
        obj.destroyed = true;
      }
    }
    internal static void dontDestroyOnLoad(Object target) {
      var go = target is Component c ? c.gameObject : target as GameObject;
      if (go) go.transform.root.gameObject._scene = SceneManager.dontDestroyOnLoadScene;
    }
    internal static ScriptableObject createScriptableObject(Type t) {
      var so = (ScriptableObject)Activator.CreateInstance(t, true);
      call(so, "Awake"); call(so, "OnEnable");
      return so;
    }

    // --- coroutines ---
    internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine) {
      if (routine == null) return null;
      if (!owner.gameObject.activeInHierarchy) {
        // Unity logs this message as an error, not a warning.
        Debug.LogWarning($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
        return null;
      }
      var co = new Coroutine(owner, routine);
      coroutines.Add(co);
      co.advance();
      if (co.done) coroutines.Remove(co);
      return co;
    }
    internal static void stopCoroutines(MonoBehaviour owner, object which) =>
      coroutines.RemoveAll(c => c.owner == owner && which != null && (which == c || which == c.routine) && c.stop());
    static void runCoroutines(Coroutine.Wait kind) {
      foreach (var co in coroutines.ToArray()) if (!co.done && co.ready(kind)) co.advance();
      coroutines.RemoveAll(c => c.done);
    }
  }
}
