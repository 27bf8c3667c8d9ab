// Stand-in for the Unity engine (UnityEngine): Object, the base of engine objects; destroyed objects equal null.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
  public class Object {
    static int nextId;
    internal bool destroyed;
    /// <summary>
    /// Ids count up from 1 for every object made or cloned here, while Unity gives objects created
    /// at run time negative instance ids.
    /// </summary>
    int id = ++nextId;
    string _name;
    public virtual string name { get => _name ?? ""; set => _name = value; }
    public HideFlags hideFlags { get; set; }
    internal virtual Object cloneObject() { var o = (Object)MemberwiseClone(); o.id = ++nextId; return o; }
    public int GetInstanceID() => id;
    public override string ToString() => this ? $"{name} ({GetType().FullName})" : "null";
    public override int GetHashCode() => id;
    public override bool Equals(object other) => other is Object o ? this == o : other == null && !this;
    static bool alive(Object o) => o is object && !o.destroyed;
    public static bool operator ==(Object a, Object b) =>
      ReferenceEquals(a, b) || (!alive(a) && !alive(b));
    public static bool operator !=(Object a, Object b) => !(a == b);
    public static implicit operator bool(Object o) => alive(o);

    public static void Destroy(Object obj, float t = 0) => Host.destroyLater(obj, t);
    public static void DestroyImmediate(Object obj) => Host.destroyNow(obj);
    public static void DestroyObject(Object obj, float t = 0) => Destroy(obj, t);
    public static void DontDestroyOnLoad(Object target) => Host.dontDestroyOnLoad(target);

    public static T Instantiate<T>(T original) where T : Object => (T)Host.instantiate(original, null, false, null, null);
    public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object =>
      (T)Host.instantiate(original, parent, worldPositionStays, null, null);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
      (T)Host.instantiate(original, null, true, position, rotation);
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
      (T)Host.instantiate(original, parent, true, position, rotation);
    public static Object Instantiate(Object original) => Host.instantiate(original, null, false, null, null);
    public static Object Instantiate(Object original, Transform parent) => Host.instantiate(original, parent, false, null, null);
    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
      Host.instantiate(original, null, true, position, rotation);

    public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
    public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
    public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
    public static Object[] FindObjectsOfType(Type type) {
      var res = new List<Object>();
      foreach (var go in Host.allObjects()) {
        if (!go.activeInHierarchy) continue;
        if (type.IsInstanceOfType(go)) res.Add(go);
        foreach (var c in go.components) if (type.IsInstanceOfType(c)) res.Add(c);
      }
      return res.ToArray();
    }
  }
}
