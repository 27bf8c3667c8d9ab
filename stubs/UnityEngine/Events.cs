// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent and UnityAction; the listeners are runtime ones.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
  public delegate void UnityAction();
  public delegate void UnityAction<T0>(T0 a);

  [Serializable]
  public abstract class UnityEventBase<D> where D : Delegate {
    [NonSerialized] List<D> _listeners;
    protected List<D> listeners => _listeners ??= new List<D>();
    public void AddListener(D call) => listeners.Add(call);
    /// <summary>
    /// List.Remove drops only the first equal delegate, while Unity removes every matching runtime
    /// listener.
    /// </summary>
    public void RemoveListener(D call) => listeners.Remove(call);
  }

  [Serializable] public class UnityEvent : UnityEventBase<UnityAction> {
    public void Invoke() { foreach (var l in listeners.ToArray()) l(); }
  }
  [Serializable] public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>> {
    public void Invoke(T0 a) { foreach (var l in listeners.ToArray()) l(a); }
  }
}
