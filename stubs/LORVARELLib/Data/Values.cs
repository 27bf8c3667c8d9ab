// Stand-in for the maker's library (com.beltelor.LORVARELLib.Data): small value types (Point2D, ScreenPosition, Url, ErrorMsg, Ref, UnityRef, TagPrefab).
using System;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Data {
  [Serializable] public struct Point2D : IEquatable<Point2D> {
    public int x, y;
    public Point2D(int x, int y) { this.x = x; this.y = y; }
    public bool Equals(Point2D o) => x == o.x && y == o.y;
    public override bool Equals(object o) => o is Point2D p && Equals(p);
    public override int GetHashCode() => x * 397 ^ y;
    public static bool operator ==(Point2D a, Point2D b) => a.Equals(b);
    public static bool operator !=(Point2D a, Point2D b) => !a.Equals(b);
    public override string ToString() => $"({x}, {y})";
  }

  // A point on the screen, in pixels.
  public struct ScreenPosition {
    public readonly Vector2 position;
    public ScreenPosition(Vector2 position) { this.position = position; }
    public override string ToString() => $"ScreenPosition{position}";
  }

  [Serializable] public struct Url {
    [SerializeField] string _url;
    public Url(string url) { _url = url; }
    public string url => _url;
    public static implicit operator string(Url u) => u._url;
    public static Url operator +(Url u, string s) => new Url(u._url + s);
    // A path under the url.
    public static Url operator /(Url u, string path) => new Url(u._url.TrimEnd('/') + "/" + path.TrimStart('/'));
    public override string ToString() => _url;
  }

  public struct ErrorMsg {
    public readonly string s;
    public readonly UnityEngine.Object context;
    public ErrorMsg(string s, UnityEngine.Object context = null) { this.s = s; this.context = context; }
    public override string ToString() => context ? $"{s} (at {context})" : s;
  }

  // A mutable box around a value.
  public interface Ref<A> { A value { get; set; } }

  public sealed class SimpleRef<A> : Ref<A> {
    public A value { get; set; }
    public SimpleRef(A value) { this.value = value; }
  }

  public static class Ref {
    public static Ref<A> a<A>(A value) => new SimpleRef<A>(value);
  }

  // Holds a reference to an engine object until disposed.
  public sealed class UnityRef<A> : IDisposable {
    public A reference { get; private set; }
    public UnityRef(A reference) { this.reference = reference; }
    public void Dispose() => reference = default;
  }

  public static class UnityRef {
    public static UnityRef<A> a<A>(A reference) => new UnityRef<A>(reference);
  }

  // A prefab that is only meant to be cloned.
  public struct TagPrefab<A> where A : UnityEngine.Object {
    public readonly A prefab;
    public TagPrefab(A prefab) { this.prefab = prefab; }
  }

  public static class TagPrefab {
    public static TagPrefab<A> a<A>(A prefab) where A : UnityEngine.Object => new TagPrefab<A>(prefab);
    public static TagPrefab<A> toTag<A>(this A prefab) where A : UnityEngine.Object => new TagPrefab<A>(prefab);
  }
}
