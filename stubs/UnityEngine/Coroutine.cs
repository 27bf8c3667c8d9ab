// Stand-in for the Unity engine (UnityEngine): coroutines and their yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
  public class YieldInstruction {
    internal virtual bool keepWaiting => false;
  }

  public sealed class Coroutine : YieldInstruction {
    internal enum Wait { Frame, Fixed, EndOfFrame }
    internal readonly MonoBehaviour owner;
    internal readonly IEnumerator routine;
    readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
    internal bool done;
    object current;
    float until;
    int frame;
    internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; stack.Push(routine); }
    internal override bool keepWaiting => !done;
    internal bool stop() { done = true; return true; }
    internal bool ready(Wait kind) {
      switch (current) {
        case WaitForFixedUpdate _: return kind == Wait.Fixed;
        case WaitForEndOfFrame _: return kind == Wait.EndOfFrame;
        case WaitForSeconds _: return kind == Wait.Frame && Time.time >= until && Time.frameCount > frame;
        case YieldInstruction y: return kind == Wait.Frame && !y.keepWaiting;
        default: return kind == Wait.Frame && Time.frameCount > frame;
      }
    }
    internal void advance() {
      while (!done) {
        if (!owner) { done = true; return; }
        var top = stack.Peek();
        bool moved;
        try { moved = top.MoveNext(); }
        catch (Exception e) { Host.logException(e); done = true; return; }
        if (!moved) {
          stack.Pop();
          if (stack.Count == 0) done = true;
          continue;
        }
        current = top.Current;
        if (current is IEnumerator e2) { stack.Push(e2); continue; }
        if (current is WaitForSeconds w) until = Time.time + w.seconds;
        frame = Time.frameCount;
        if (current is YieldInstruction y && !(y is WaitForSeconds || y is WaitForFixedUpdate || y is WaitForEndOfFrame) && !y.keepWaiting) continue;
        return;
      }
    }
  }

  public sealed class WaitForSeconds : YieldInstruction {
    internal readonly float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
  }
  public sealed class WaitForEndOfFrame : YieldInstruction { }
  public sealed class WaitForFixedUpdate : YieldInstruction { }

  public abstract class CustomYieldInstruction : IEnumerator {
    public abstract bool keepWaiting { get; }
    public object Current => null;
    public bool MoveNext() => keepWaiting;
    public virtual void Reset() { }
  }
  public sealed class WaitWhile : CustomYieldInstruction {
    readonly Func<bool> predicate;
    public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
    public override bool keepWaiting => predicate();
  }

  public class AsyncOperation : YieldInstruction {
    public bool isDone { get; internal set; }
    public float progress { get; internal set; }
    /// <summary>
    /// Only kept here; in Unity it orders pending asynchronous operations.
    /// </summary>
    public int priority { get; set; }
    /// <summary>
    /// Has no effect here, since finish sets isDone and a progress of 1 regardless; in Unity a
    /// scene load left false stops at a progress of 0.9 and does not finish.
    /// </summary>
    public bool allowSceneActivation { get; set; } = true;
    internal override bool keepWaiting => !isDone;
    Action<AsyncOperation> _completed;
    public event Action<AsyncOperation> completed {
      add { if (isDone) value(this); else _completed += value; }
      remove => _completed -= value;
    }
    internal void finish() { isDone = true; progress = 1; _completed?.Invoke(this); }
  }
}
