// Stand-in for the maker's library (com.beltelor.LORVARELLib.dispose): trackers that dispose what they hold.
using System;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.dispose {
  public interface IDisposableTracker : IDisposable {
    void track(IDisposable a);
    int trackedCount { get; }
  }

  // Holds disposables until disposed, then disposes each.
  public class DisposableTracker : IDisposableTracker {
    readonly List<IDisposable> list = new List<IDisposable>();
    public int trackedCount => list.Count;
    public void track(IDisposable a) => list.Add(a);
    public void Dispose() {
      var copy = list.ToArray();
      list.Clear();
      foreach (var a in copy) a.Dispose();
    }
  }

  // Tracks nothing: what is given to it lives until unsubscribed by hand.
  public sealed class NoOpDisposableTracker : IDisposableTracker {
    public static readonly NoOpDisposableTracker instance = new NoOpDisposableTracker();
    public int trackedCount => 0;
    public void track(IDisposable a) { }
    public void Dispose() { }
  }

  public static class DisposableTrackerExts {
    public static A track<A>(this A a, IDisposableTracker tracker) where A : IDisposable {
      tracker.track(a);
      return a;
    }
  }
}
