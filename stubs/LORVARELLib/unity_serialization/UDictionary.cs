// Stand-in for the maker's library (com.beltelor.LORVARELLib.unity_serialization): a dictionary the engine can serialize, kept as a key list and a value list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.beltelor.LORVARELLib.unity_serialization {
  [Serializable] public class UDictionary<K, V> : IDictionary<K, V> {
    [SerializeField] List<K> keys = new List<K>();
    [SerializeField] List<V> values = new List<V>();

    public V this[K key] {
      get => TryGetValue(key, out var v) ? v : throw new KeyNotFoundException($"{key}");
      set { var i = keys.IndexOf(key); if (i < 0) Add(key, value); else values[i] = value; }
    }
    public ICollection<K> Keys => keys.ToList();
    public ICollection<V> Values => values.ToList();
    public int Count => keys.Count;
    public bool IsReadOnly => false;
    public void Add(K key, V value) {
      if (keys.Contains(key)) throw new ArgumentException($"Key {key} is already in the dictionary");
      keys.Add(key); values.Add(value);
    }
    public void Add(KeyValuePair<K, V> kv) => Add(kv.Key, kv.Value);
    public bool ContainsKey(K key) => keys.Contains(key);
    public bool Contains(KeyValuePair<K, V> kv) => TryGetValue(kv.Key, out var v) && EqualityComparer<V>.Default.Equals(v, kv.Value);
    public bool TryGetValue(K key, out V value) {
      var i = keys.IndexOf(key);
      value = i < 0 ? default : values[i];
      return i >= 0;
    }
    public bool Remove(K key) {
      var i = keys.IndexOf(key);
      if (i < 0) return false;
      keys.RemoveAt(i); values.RemoveAt(i);
      return true;
    }
    public bool Remove(KeyValuePair<K, V> kv) => Contains(kv) && Remove(kv.Key);
    public void Clear() { keys.Clear(); values.Clear(); }
    public void CopyTo(KeyValuePair<K, V>[] array, int index) { foreach (var kv in this) array[index++] = kv; }
    public IEnumerator<KeyValuePair<K, V>> GetEnumerator() {
      for (var i = 0; i < keys.Count; i++) yield return new KeyValuePair<K, V>(keys[i], values[i]);
    }
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
