// Stand-in for the maker's library (com.beltelor.LORVARELLib.Pools): a pool that keeps released objects and hands them out again.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Pools {
  public static class GameObjectPool {
    public class Init<A> {
      public readonly string name;
      public readonly Fn<A> create;
      // Run on an object when it is handed out and when it is given back.
      public readonly Act<A> onBorrow, onRelease;
      public readonly bool reparent, dontDestroyOnLoad;
      public readonly Transform parent;

      public Init(string name, Fn<A> create, Act<A> onBorrow, Act<A> onRelease, bool reparent, bool dontDestroyOnLoad, Transform parent) {
        this.name = name; this.create = create; this.onBorrow = onBorrow; this.onRelease = onRelease;
        this.reparent = reparent; this.dontDestroyOnLoad = dontDestroyOnLoad; this.parent = parent;
      }

      // Released objects are moved under a holder object named after the pool.
      public static Init<A> withReparenting(
        string name, Fn<A> create, Act<A> onBorrow = null, Act<A> onRelease = null,
        bool dontDestroyOnLoad = true, Transform parent = null
      ) => new Init<A>(name, create, onBorrow, onRelease, true, dontDestroyOnLoad, parent);

      public static Init<A> noReparenting(string name, Fn<A> create, Act<A> onBorrow = null, Act<A> onRelease = null) =>
        new Init<A>(name, create, onBorrow, onRelease, false, false, null);
    }

    public static GameObjectPool<A> a<A>(Init<A> init, Fn<A, GameObject> toGameObject) => new GameObjectPool<A>(init, toGameObject);
    public static GameObjectPool<GameObject> a(Init<GameObject> init) => a(init, go => go);
    public static GameObjectPool<A> a<A>(Init<A> init) where A : Component => a(init, c => c.gameObject);
  }

  public class GameObjectPool<A> {
    readonly GameObjectPool.Init<A> init;
    readonly Fn<A, GameObject> toGameObject;
    readonly Stack<A> free = new Stack<A>();
    readonly Transform holder;

    public GameObjectPool(GameObjectPool.Init<A> init, Fn<A, GameObject> toGameObject) {
      this.init = init;
      this.toGameObject = toGameObject;
      if (init.reparent) {
        var go = new GameObject(init.name);
        holder = go.transform;
        if (init.parent) holder.SetParent(init.parent, false);
        else if (init.dontDestroyOnLoad) UnityEngine.Object.DontDestroyOnLoad(go);
      }
    }

    public A borrow() {
      A a = default;
      var found = false;
      // Objects destroyed while in the pool are dropped.
      while (!found && free.Count > 0) found = toGameObject(a = free.Pop());
      if (!found) a = init.create();
      toGameObject(a).SetActive(true);
      init.onBorrow?.Invoke(a);
      return a;
    }

    public void release(A a) {
      init.onRelease?.Invoke(a);
      var go = toGameObject(a);
      go.SetActive(false);
      if (holder) go.transform.SetParent(holder, false);
      free.Push(a);
    }

    public Smooth.Dispose.Disposable<A> BorrowDisposable() {
      var a = borrow();
      return Smooth.Dispose.Disposable<A>.Borrow(a, release);
    }
  }
}
