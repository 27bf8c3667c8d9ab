// Stand-in for the Unity player's scene and prefab data: every serialized reference that a scene or
// prefab would hold, and that a scene builder leaves unset, gets a blank placeholder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

namespace Player {
  public static class Placeholders {
    const int maxDepth = 6;

    /// <summary>A new object named `name` under `parent` with a component of type T, its references filled.</summary>
    public static T add<T>(string name, Transform parent = null) where T : Component =>
      (T) add(typeof(T), name, parent);
    public static Component add(Type type, string name, Transform parent) => add(type, name, parent, 0, new HashSet<Type>());

    /// <summary>A prefab (an object outside every scene) with a component of type T, its references filled.</summary>
    public static T prefab<T>(string name) where T : Component => (T) prefab(typeof(T), name);
    public static Component prefab(Type type, string name) => prefab(type, name, 0, new HashSet<Type>());

    /// <summary>A data asset of type T, its references filled with blanks.</summary>
    public static T asset<T>() where T : ScriptableObject => (T) asset(typeof(T), 0, new HashSet<Type>(), true);

    /// <summary>Fills the unset serialized fields of `target` (a component, asset or serializable value).</summary>
    public static void fill(object target) => fill(target, 0, new HashSet<Type>(), target is ScriptableObject);

    static Component add(Type type, string name, Transform parent, int depth, HashSet<Type> path) {
      var go = new GameObject(name);
      if (parent) go.transform.SetParent(parent, false);
      var c = type == typeof(Transform) ? go.transform : go.AddComponent(type);
      fill(c, depth + 1, path, false);
      return c;
    }

    static Component prefab(Type type, string name, int depth, HashSet<Type> path) {
      Component c = null;
      Host.prefab(name, go => {
        c = type == typeof(Transform) ? go.transform : go.AddComponent(type);
        fill(c, depth + 1, path, false);
      });
      return c;
    }

    static Object asset(Type type, int depth, HashSet<Type> path, bool fillIt) {
      var so = ScriptableObject.CreateInstance(type);
      so.name = type.Name;
      if (fillIt) fill(so, depth + 1, path, true);
      return so;
    }

    static void fill(object target, int depth, HashSet<Type> path, bool inAsset) {
      var type = target.GetType();
      if (!path.Add(type)) return;
      try {
        foreach (var f in serializedFields(type)) {
          var current = f.GetValue(target);
          if (current is Object o ? o : current != null) {
            if (!(current is Object) && isSerializable(f.FieldType) && !f.FieldType.IsValueType)
              fill(current, depth, path, inAsset);
            continue;
          }
          var value = blank(f.FieldType, f.Name.TrimStart('_'), target as Component, depth, path,
            inAsset || f.Name.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0);
          if (value != null) f.SetValue(target, value);
        }
      }
      finally { path.Remove(type); }
    }

    static object blank(Type t, string name, Component owner, int depth, HashSet<Type> path, bool asPrefab) {
      if (t == typeof(string)) return "";
      if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
      if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
      if (depth > maxDepth) return null;
      if (t == typeof(GameObject)) {
        if (asPrefab) return Host.prefab(name);
        var go = new GameObject(name);
        if (owner) go.transform.SetParent(owner.transform, false);
        return go;
      }
      if (typeof(Component).IsAssignableFrom(t)) {
        var concrete = concreteOf(t);
        if (concrete == null || path.Contains(concrete)) return null;
        return asPrefab || !owner ? prefab(concrete, name, depth, path) : add(concrete, name, owner.transform, depth, path);
      }
      if (typeof(ScriptableObject).IsAssignableFrom(t)) {
        var concrete = concreteOf(t);
        return concrete == null || path.Contains(concrete) ? null : asset(concrete, depth, path, true);
      }
      if (typeof(Object).IsAssignableFrom(t)) return t.IsAbstract ? null : construct(t);
      if (isSerializable(t) && !t.IsValueType) {
        var v = construct(t);
        if (v != null && t.Namespace != typeof(UnityEventBase<>).Namespace) fill(v, depth + 1, path, asPrefab);
        return v;
      }
      return null;
    }

    static object construct(Type t) {
      try { return Activator.CreateInstance(t, true); } catch (Exception) { return null; }
    }

    static bool isSerializable(Type t) =>
      t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericTypeDefinition
      && !t.IsPrimitive && !t.IsEnum && t.Namespace?.StartsWith("System") != true;

    static readonly Dictionary<Type, Type> concretes = new Dictionary<Type, Type>();
    static Type concreteOf(Type t) {
      if (!t.IsAbstract && !t.IsInterface) return t;
      if (concretes.TryGetValue(t, out var c)) return c;
      c = AppDomain.CurrentDomain.GetAssemblies()
        .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null); } })
        .Where(x => t.IsAssignableFrom(x) && !x.IsAbstract && !x.IsGenericTypeDefinition)
        .OrderBy(x => x.FullName, StringComparer.Ordinal).FirstOrDefault();
      return concretes[t] = c;
    }

    /// <summary>Unity's serialized fields: public or [SerializeField], neither static, const, readonly nor [NonSerialized].</summary>
    public static IEnumerable<FieldInfo> serializedFields(Type type) {
      for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
          if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsInitOnly && !f.IsNotSerialized
              && !f.Name.Contains("k__BackingField"))
            yield return f;
    }
  }
}
