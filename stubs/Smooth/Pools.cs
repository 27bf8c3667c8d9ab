// Stand-in for the Smooth.Foundations library (Smooth.Pools, Smooth.Dispose): pools of reusable values, borrowed and given back.
using System;
using System.Collections.Generic;
using Smooth.Dispose;

namespace Smooth.Pools {
  public class Pool<T> {
    readonly Stack<T> values = new Stack<T>();
    readonly Func<T> create;
    readonly Action<T> reset;

    public Pool(Func<T> create, Action<T> reset) { this.create = create; this.reset = reset; }

    public T Borrow() => values.Count > 0 ? values.Pop() : create();

    public void Release(T value) {
      reset(value);
      values.Push(value);
    }

    public Disposable<T> BorrowDisposable() => Disposable<T>.Borrow(Borrow(), Release);
  }

  public class ListPool<T> : Pool<List<T>> {
    public static readonly ListPool<T> Instance = new ListPool<T>();
    ListPool() : base(() => new List<T>(), l => l.Clear()) { }
  }
}

namespace Smooth.Dispose {
  // A borrowed value that is handed to its release action once, when disposed.
  public class Disposable<T> : IDisposable {
    public T value;
    Action<T> release;

    public static Disposable<T> Borrow(T value, Action<T> release) => new Disposable<T> { value = value, release = release };

    public void Dispose() {
      var r = release;
      release = null;
      r?.Invoke(value);
    }
  }
}
