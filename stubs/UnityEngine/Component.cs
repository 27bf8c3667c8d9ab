// Stand-in for the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour and ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
  public class Component : Object {
    internal GameObject _gameObject;
    public GameObject gameObject => _gameObject;
    public Transform transform => _gameObject?.transform;
    /// <summary>
    /// In Unity a component's name is always its GameObject's name; here a component with no
    /// GameObject keeps a name of its own.
    /// </summary>
    public override string name { get => _gameObject?.name ?? base.name; set { if (_gameObject != null) _gameObject.name = value; else base.name = value; } }
    public string tag { get => gameObject.tag; set => gameObject.tag = value; }
    /// <summary>
    /// Any string is compared here, with no check against the tag list; Unity reports a tag that is
    /// not defined as an error.
    /// </summary>
    public bool CompareTag(string tag) => gameObject.tag == tag;
    public Component GetComponent(Type t) => gameObject.GetComponent(t);
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public Component[] GetComponents(Type t) => gameObject.GetComponents(t);
    public T[] GetComponents<T>() => gameObject.GetComponents<T>();
    public void GetComponents<T>(List<T> results) => gameObject.GetComponents(results);
    public Component GetComponentInChildren(Type t, bool includeInactive = false) => gameObject.GetComponentInChildren(t, includeInactive);
    public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
    public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>(false);
    public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => gameObject.GetComponentsInChildren(t, includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>(false);
    public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => gameObject.GetComponentsInChildren(includeInactive, results);
    public Component GetComponentInParent(Type t) => gameObject.GetComponentInParent(t);
    public T GetComponentInParent<T>(bool includeInactive = false) => gameObject.GetComponentInParent<T>(includeInactive);
    public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>(false);
    public T[] GetComponentsInParent<T>(bool includeInactive = false) => gameObject.GetComponentsInParent<T>(includeInactive);
    public T[] GetComponentsInParent<T>() => gameObject.GetComponentsInParent<T>(false);
  }

  public class Behaviour : Component {
    internal bool _enabled = true, awoken, started, enabledCalled;
    public bool enabled { get => _enabled; set => Host.setEnabled(this, value); }
    public bool isActiveAndEnabled => this && enabledCalled;
  }

  public class MonoBehaviour : Behaviour {
    public Coroutine StartCoroutine(IEnumerator routine) => Host.startCoroutine(this, routine);
    public Coroutine StartCoroutine(string methodName, object value = null) =>
      StartCoroutine((IEnumerator)Host.findMethod(GetType(), methodName, value == null ? 0 : 1).Invoke(this, value == null ? null : new[] { value }));
    public void StopCoroutine(IEnumerator routine) => Host.stopCoroutines(this, routine);
    public void StopCoroutine(Coroutine routine) => Host.stopCoroutines(this, routine);
  }

  public class ScriptableObject : Object {
    public static T CreateInstance<T>() where T : ScriptableObject => (T)Host.createScriptableObject(typeof(T));
    public static ScriptableObject CreateInstance(Type type) => Host.createScriptableObject(type);
  }
}
