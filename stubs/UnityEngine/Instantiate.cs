// Stand-in for the Unity engine (UnityEngine): Object.Instantiate, copying serialized fields as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine {
  public static partial class Host {
    internal static Object instantiate(Object original, Transform parent, bool worldPositionStays, Vector3? pos, Quaternion? rot) {
      if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
      var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
      if (original is GameObject || original is Component) {
        var srcGo = original as GameObject ?? ((Component)original).gameObject;
        var pairs = new List<(Component, Component)>();
        var copy = cloneGameObject(srcGo, map, pairs);
        copy.name = srcGo.name + "(Clone)";
        foreach (var (s, c) in pairs) copyFields(s, c, map, 0);
        Transform st = srcGo.transform, ct = copy.transform;
        Vector3 p = pos ?? (parent != null && !worldPositionStays ? st.localPosition : st.position);
        Quaternion r = rot ?? (parent != null && !worldPositionStays ? st.localRotation : st.rotation);
        var scale = parent != null && !worldPositionStays ? st.localScale : st.lossyScale;
        if (parent != null) { ct._parent = parent; parent.children.Add(ct); }
        if (pos.HasValue || parent == null || worldPositionStays) { ct.position = p; ct.rotation = r; }
        else { ct.localPosition = p; ct.localRotation = r; }
        ct.localScale = scale;
        if (parent != null && worldPositionStays) ct.localScale = Transform.divScale(scale, parent.lossyScale);
        foreach (var g in copy.selfAndDescendants(true)) g.live = prefabDepth == 0;
        if (copy.live) {
          if (parent == null) { copy._scene = SceneManager.buildScene; roots.Add(copy); }
          if (copy.activeInHierarchy && (parent == null || parent.gameObject.live)) activate(copy);
        }
        return (Object)map[original];
      }
      Object res;
      if (original is ScriptableObject) {
        res = (Object)Activator.CreateInstance(original.GetType(), true);
        map[original] = res;
        copyFields(original, res, map, 0);
        res.name = original.name + "(Clone)";
        call(res, "Awake"); call(res, "OnEnable");
      } else {
        res = original.cloneObject();
        res.name = original.name + "(Clone)";
      }
      return res;
    }

    static GameObject cloneGameObject(GameObject src, Dictionary<object, object> map, List<(Component, Component)> pairs) {
      var go = new GameObject(src.name, true) { tag = src.tag, layer = src.layer, hideFlags = src.hideFlags, _activeSelf = src._activeSelf };
      map[src] = go;
      foreach (var c in src.components) {
        Component copy;
        if (c is Transform t) {
          if (c is RectTransform) replaceTransform(go, (Transform)Activator.CreateInstance(c.GetType(), true));
          copy = go.transform;
          copy.hideFlags = c.hideFlags;
          if (c is RectTransform rs && copy is RectTransform rc) {
            rc.anchorMin = rs.anchorMin; rc.anchorMax = rs.anchorMax; rc.pivot = rs.pivot; rc.sizeDelta = rs.sizeDelta;
          }
          var ct = (Transform)copy;
          ct.localPosition = t.localPosition; ct.localRotation = t.localRotation; ct.localScale = t.localScale;
        } else {
          copy = (Component)Activator.CreateInstance(c.GetType(), true);
          copy.hideFlags = c.hideFlags;
          if (c is Behaviour b) ((Behaviour)copy)._enabled = b._enabled;
          go.attach(copy);
          pairs.Add((c, copy));
        }
        map[c] = copy;
      }
      foreach (var child in src.transform.children) {
        var cc = cloneGameObject(child.gameObject, map, pairs);
        cc.transform._parent = go.transform;
        go.transform.children.Add(cc.transform);
      }
      return go;
    }

    static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
    static bool isEngineType(Type t) => t.Namespace != null && t.Namespace.StartsWith("UnityEngine") && t.Assembly == typeof(Host).Assembly;
    static bool isEngineBaseType(Type t) =>
      t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject) || t == typeof(Transform);
    /// <summary>Serialized fields: public or [SerializeField] (every field of the engine's own types), not static, const, readonly, [NonSerialized] or delegates.</summary>
    static FieldInfo[] serializedFields(Type type) {
      if (fieldCache.TryGetValue(type, out var r)) return r;
      var res = new List<FieldInfo>();
      for (var t = type; t != null && t != typeof(object) && !isEngineBaseType(t); t = t.BaseType)
        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
          if (!f.IsInitOnly && !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType)
            && (f.IsPublic || f.IsDefined(typeof(SerializeField)) || isEngineType(t)) && serializable(f.FieldType, true))
            res.Add(f);
      return fieldCache[type] = res.ToArray();
    }
    static bool serializable(Type t, bool allowCollections) {
      if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
      if (allowCollections && t.IsArray && t.GetArrayRank() == 1) return serializable(t.GetElementType(), false);
      if (allowCollections && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return serializable(t.GetGenericArguments()[0], false);
      return (t.IsValueType || t.IsClass && !typeof(Delegate).IsAssignableFrom(t)) && (isEngineType(t) && t.IsValueType
        || t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System"));
    }
    static void copyFields(object src, object dst, Dictionary<object, object> map, int depth) {
      foreach (var f in serializedFields(src.GetType())) f.SetValue(dst, copyValue(f.GetValue(src), f.FieldType, map, depth));
    }
    static object copyValue(object v, Type declared, Dictionary<object, object> map, int depth) {
      if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
      if (depth > 10) return null;
      if (v == null) {
        if (declared == typeof(string)) return "";
        if (declared.IsArray) return Array.CreateInstance(declared.GetElementType(), 0);
        if (declared.IsGenericType && declared.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(declared);
        if (!typeof(Object).IsAssignableFrom(declared) && !declared.IsAbstract && !declared.IsInterface && declared.IsClass && depth < 7
          && declared.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
          return Activator.CreateInstance(declared, true);
        return null;
      }
      var t = v.GetType();
      if (t.IsPrimitive || t.IsEnum || v is string) return v;
      if (v is Array a) {
        var et = t.GetElementType();
        var r = Array.CreateInstance(et, a.Length);
        for (int i = 0; i < a.Length; i++) r.SetValue(copyValue(a.GetValue(i), et, map, depth + 1), i);
        return r;
      }
      if (v is IList l && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
        var et = t.GetGenericArguments()[0];
        var r = (IList)Activator.CreateInstance(t);
        foreach (var x in l) r.Add(copyValue(x, et, map, depth + 1));
        return r;
      }
      if (t.IsValueType) {
        if (isEngineType(t)) return v;
        var boxed = RuntimeHelpers.GetUninitializedObject(t);
        copyFields(v, boxed, map, depth + 1);
        return boxed;
      }
      // A non-null value of a plain serializable class is copied as its runtime type, so a
      // subclass instance stays a subclass in the clone; Unity, without [SerializeReference],
      // serializes such a field by its declared type, and the clone gets an instance of that
      // declared type.
      var copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
        ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);
      copyFields(v, copy, map, depth + 1);
      return copy;
    }
  }
}
