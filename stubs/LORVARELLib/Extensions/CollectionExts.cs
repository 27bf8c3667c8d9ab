// Stand-in for the maker's library (com.beltelor.LORVARELLib.Extensions): extension methods on collections and dictionaries.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using Range = com.beltelor.LORVARELLib.Data.Range;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class IEnumerableExts {
    public static bool isEmpty<A>(this IEnumerable<A> e) => e is ICollection<A> c ? c.Count == 0 : !e.Any();
    public static bool nonEmpty<A>(this IEnumerable<A> e) => !e.isEmpty();
    public static bool contains<A>(this IEnumerable<A> e, A a) => e.Contains(a);
    public static IEnumerable<A> Concat<A>(this IEnumerable<A> e, A a) => Enumerable.Concat(e, new[] { a });

    public static Option<A> find<A>(this IEnumerable<A> e, Func<A, bool> p) {
      foreach (var a in e) if (p(a)) return new Option<A>(a);
      return Option<A>.None;
    }
    public static Option<int> indexWhere<A>(this IEnumerable<A> e, Func<A, bool> p) {
      var i = 0;
      foreach (var a in e) { if (p(a)) return new Option<int>(i); i++; }
      return Option<int>.None;
    }
    public static IEnumerable<B> collect<A, B>(this IEnumerable<A> e, Func<A, Option<B>> f) {
      foreach (var a in e) { var b = f(a); if (b.isSome) yield return b.__unsafeGetValue; }
    }
    public static Option<B> collectFirst<A, B>(this IEnumerable<A> e, Func<A, Option<B>> f) {
      foreach (var a in e) { var b = f(a); if (b.isSome) return b; }
      return Option<B>.None;
    }
    public static IEnumerable<Tpl<A, B>> zip<A, B>(this IEnumerable<A> a, IEnumerable<B> b) => a.Zip(b, F.t);
    public static IEnumerable<B> upcast<A, B>(this IEnumerable<A> e) where A : B => e.Select(a => (B) a);
    public static IEnumerable<A> flatten<A>(this IEnumerable<IEnumerable<A>> e) => e.SelectMany(x => x);
    public static bool anyGCFree<A>(this IList<A> list, Func<A, bool> p) {
      for (var i = 0; i < list.Count; i++) if (p(list[i])) return true;
      return false;
    }
    // A stable sort: equal keys keep their order.
    public static IOrderedEnumerable<A> OrderBySafe<A, K>(this IEnumerable<A> e, Func<A, K> key) => e.OrderBy(key);

    public static string mkStringEnum<A>(this IEnumerable<A> e, string separator = ", ", string start = "[", string end = "]") {
      var sb = new StringBuilder(start);
      var first = true;
      foreach (var a in e) { if (!first) sb.Append(separator); sb.Append(a); first = false; }
      return sb.Append(end).ToString();
    }

    public static Dictionary<K, V> toDict<K, V>(this IEnumerable<KeyValuePair<K, V>> e) => e.ToDictionary(kv => kv.Key, kv => kv.Value);
    public static Dictionary<K, V> toDict<K, V>(this IEnumerable<Tpl<K, V>> e) => e.ToDictionary(t => t._1, t => t._2);
  }

  public static class ArrayExts {
    public static B[] map<A, B>(this A[] arr, Func<A, B> f) {
      var res = new B[arr.Length];
      for (var i = 0; i < arr.Length; i++) res[i] = f(arr[i]);
      return res;
    }
    public static A a<A>(this A[] arr, int idx) => arr[idx];
    public static A[] concat<A>(this A[] arr, IEnumerable<A> more) => arr.Concat(more).ToArray();
  }

  public static class IListExts {
    public static Option<A> get<A>(this IList<A> list, int idx) =>
      idx >= 0 && idx < list.Count ? new Option<A>(list[idx]) : Option<A>.None;
    public static Option<A> random<A>(this IList<A> list) =>
      list.Count == 0 ? Option<A>.None : new Option<A>(list[UnityEngine.Random.Range(0, list.Count)]);
    public static Option<A> random<A>(this IList<A> list, ref Rng rng) =>
      list.Count == 0 ? Option<A>.None : new Option<A>(list[rng.nextIntInRange(new Range(0, list.Count - 1), ref rng)]);
    public static A random<A>(this NonEmpty<ImmutableList<A>> ne, ref Rng rng) => ne.a[rng.nextIntInRange(new Range(0, ne.a.Count - 1), ref rng)];
    public static A random<A>(this NonEmpty<ImmutableArray<A>> ne, ref Rng rng) => ne.a[rng.nextIntInRange(new Range(0, ne.a.Length - 1), ref rng)];
    public static Range indexRange<A>(this ImmutableArray<A> arr) => new Range(0, arr.Length - 1);
    public static Range indexRange<A>(this ImmutableList<A> list) => new Range(0, list.Count - 1);

    // Picks count distinct items at random, in random order.
    public static ImmutableList<A> takeRandomly<A>(this IList<A> list, int count, ref Rng rng) {
      var left = list.ToList();
      var res = ImmutableList.CreateBuilder<A>();
      while (res.Count < count && left.Count > 0) {
        var idx = rng.nextIntInRange(new Range(0, left.Count - 1), ref rng);
        res.Add(left[idx]);
        left.RemoveAt(idx);
      }
      return res.ToImmutable();
    }

    public static void addAll<A>(this ICollection<A> c, IEnumerable<A> items) { foreach (var a in items) c.Add(a); }

    // Removes the item at idx, moving the ones after it one place back, and puts element in the freed last place.
    public static void removeAt<A>(this A[] arr, int idx, A element) {
      Array.Copy(arr, idx + 1, arr, idx, arr.Length - idx - 1);
      arr[arr.Length - 1] = element;
    }
    // Hands the array over to an immutable array without copying; the array must not be changed afterwards.
    public static ImmutableArray<A> createByMove<A>(this A[] arr) => System.Runtime.InteropServices.ImmutableCollectionsMarshal.AsImmutableArray(arr);
  }

  public static class TweenExts {
    // The tweens one after another.
    public static DG.Tweening.Sequence sequence(this IEnumerable<DG.Tweening.Tween> tweens) {
      var s = DG.Tweening.DOTween.Sequence();
      foreach (var t in tweens) s.Append(t);
      return s;
    }
  }

  public static class Enumerable2 {
    public static IEnumerable<A> fromImperative<A>(int count, Func<int, A> f) {
      for (var i = 0; i < count; i++) yield return f(i);
    }
  }

  public static class IDictionaryExts {
    public static Option<V> get<K, V>(this IDictionary<K, V> d, K key) =>
      d.TryGetValue(key, out var v) ? new Option<V>(v) : Option<V>.None;
    public static Option<V> get<K, V>(this ImmutableDictionary<K, V> d, K key) =>
      d.TryGetValue(key, out var v) ? new Option<V>(v) : Option<V>.None;
    public static V getOrUpdate<K, V>(this IDictionary<K, V> d, K key, Func<V> create) {
      if (!d.TryGetValue(key, out var v)) { v = create(); d.Add(key, v); }
      return v;
    }
    public static IDictionary<K, V> addAnd<K, V>(this IDictionary<K, V> d, K key, V value) { d.Add(key, value); return d; }
    public static IDictionary<K, V> addOptAnd<K, V>(this IDictionary<K, V> d, K key, Option<V> value) {
      if (value.isSome) d.Add(key, value.__unsafeGetValue);
      return d;
    }
    public static string asDebugString<K, V>(this IDictionary<K, V> d) => d.Select(kv => $"{kv.Key}: {kv.Value}").mkStringEnum(", ", "{", "}");
  }
}
