// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent and UnityAction; the listeners are runtime ones.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events {
  public delegate void UnityAction();
  public delegate void UnityAction<T0>(T0 a);
  public delegate void UnityAction<T0, T1>(T0 a, T1 b);
  public delegate void UnityAction<T0, T1, T2>(T0 a, T1 b, T2 c);
  public delegate void UnityAction<T0, T1, T2, T3>(T0 a, T1 b, T2 c, T3 d);

  [Serializable]
  public abstract class UnityEventBase {
    public int GetPersistentEventCount() => 0;
    public void RemoveAllListeners() => clear();
    protected abstract void clear();
  }

  [Serializable]
  public abstract class UnityEventOf<D> : UnityEventBase where D : Delegate {
    [NonSerialized] List<D> _listeners;
    List<D> listeners => _listeners ??= new List<D>();
    public void AddListener(D call) => listeners.Add(call);
    public void RemoveListener(D call) => listeners.Remove(call);
    protected override void clear() => listeners.Clear();
    protected void each(Action<D> f) { foreach (var l in listeners.ToArray()) f(l); }
  }

  [Serializable] public class UnityEvent : UnityEventOf<UnityAction> {
    public void Invoke() => each(l => l());
  }
  [Serializable] public class UnityEvent<T0> : UnityEventOf<UnityAction<T0>> {
    public void Invoke(T0 a) => each(l => l(a));
  }
  [Serializable] public class UnityEvent<T0, T1> : UnityEventOf<UnityAction<T0, T1>> {
    public void Invoke(T0 a, T1 b) => each(l => l(a, b));
  }
  [Serializable] public class UnityEvent<T0, T1, T2> : UnityEventOf<UnityAction<T0, T1, T2>> {
    public void Invoke(T0 a, T1 b, T2 c) => each(l => l(a, b, c));
  }
}
