// Stand-in for the maker's library (com.beltelor.LORVARELLib.Data): PrefVal, a reactive value kept in the player prefs.
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Data {
  // Reads and writes one kind of value under a player prefs key.
  public interface IPrefValueRW<A> {
    A read(string key, A defaultVal, PrefVal.OnDeserializeFailure onFailure);
    void write(string key, A value);
  }

  public static class PrefValRW {
    sealed class Lambda<A> : IPrefValueRW<A> {
      readonly Func<string, A, PrefVal.OnDeserializeFailure, A> r;
      readonly Action<string, A> w;
      public Lambda(Func<string, A, PrefVal.OnDeserializeFailure, A> r, Action<string, A> w) { this.r = r; this.w = w; }
      public A read(string key, A defaultVal, PrefVal.OnDeserializeFailure onFailure) => r(key, defaultVal, onFailure);
      public void write(string key, A value) => w(key, value);
    }

    public static readonly IPrefValueRW<int> integer = new Lambda<int>(
      (k, d, _) => PlayerPrefs.GetInt(k, d), PlayerPrefs.SetInt
    );
    public static readonly IPrefValueRW<bool> boolean = new Lambda<bool>(
      (k, d, _) => PlayerPrefs.GetInt(k, d ? 1 : 0) != 0, (k, v) => PlayerPrefs.SetInt(k, v ? 1 : 0)
    );
    public static readonly IPrefValueRW<string> str = new Lambda<string>(
      (k, d, _) => PlayerPrefs.GetString(k, d), PlayerPrefs.SetString
    );

    // The value's bytes, kept as a base64 string.
    public static IPrefValueRW<A> custom<A>(ISerializedRW<A> rw) => new Lambda<A>(
      (k, d, onFailure) => {
        if (!PlayerPrefs.HasKey(k)) return d;
        var s = PlayerPrefs.GetString(k, null);
        var res = Option<DeserializeInfo<A>>.None;
        try { if (s != null) res = rw.deserialize(Convert.FromBase64String(s), 0); }
        catch (FormatException) { }
        if (res.isSome) return res.__unsafeGetValue.value;
        if (onFailure == PrefVal.OnDeserializeFailure.ThrowException)
          throw new Exception($"Can't deserialize player prefs key '{k}' from '{s}'");
        Debug.LogWarning($"Can't deserialize player prefs key '{k}' from '{s}', using default {d}");
        return d;
      },
      (k, v) => PlayerPrefs.SetString(k, Convert.ToBase64String(rw.serialize(v)))
    );

    public static IPrefValueRW<Option<A>> opt<A>(ISerializedRW<A> rw) => custom(SerializedRW.opt(rw));
  }

  // Starts with the stored value (or the default, which it stores) and stores each new value it takes; when the player
  // starts again (Host.reset) it holds the stored value again, as after a restart.
  public class PrefVal<A> : RxRef<A> {
    public readonly string key;
    A stored;

    public PrefVal(string key, Func<A> read, IPrefValueRW<A> rw, bool update) : base(read()) {
      this.key = key;
      stored = value;
      if (!PlayerPrefs.HasKey(key)) rw.write(key, value);
      reloadOnReset(new WeakReference<PrefVal<A>>(this), read);
      subscribe(NoOpDisposableTracker.instance, a => {
        if (EqualityComparer<A>.Default.Equals(a, stored)) return;
        stored = a;
        rw.write(key, a);
        if (update) PlayerPrefs.Save();
      });
    }

    static void reloadOnReset(WeakReference<PrefVal<A>> self, Func<A> read) {
      Action reload = null;
      reload = () => { if (self.TryGetTarget(out var p)) p.reset(p.stored = read()); else Host.onReset -= reload; };
      Host.onReset += reload;
    }

    public override string ToString() => $"PrefVal({key}: {value})";
  }

  public static class PrefVal {
    public enum OnDeserializeFailure { ReturnDefault, ThrowException }

    public static readonly PrefValStorage player = new PrefValStorage();

    public sealed class PrefValStorage {
      public PrefVal<A> create<A>(
        string key, A defaultVal, IPrefValueRW<A> rw, bool update = true,
        OnDeserializeFailure onDeserializeFailure = OnDeserializeFailure.ReturnDefault
      ) => new PrefVal<A>(key, () => rw.read(key, defaultVal, onDeserializeFailure), rw, update);

      public PrefVal<bool> boolean(string key, bool defVal, bool update = true) => create(key, defVal, PrefValRW.boolean, update);
      public PrefVal<int> integer(string key, int defVal, bool unlockEverything = true) => create(key, defVal, PrefValRW.integer, unlockEverything);
      public PrefVal<uint> uinteger(string key, uint defVal, bool update = true) =>
        create(key, defVal, PrefValRW.custom(SerializedRW.uinteger), update);
      public PrefVal<string> str(string key, string defVal = "", bool update = true) => create(key, defVal, PrefValRW.str, update);
      public PrefVal<DateTime> dateTime(
        string key, DateTime defVal, bool update = true, bool throwOnDeserializeErrorForTestingPurposes = false
      ) => custom(key, defVal, SerializedRW.dateTime, update, throwOnDeserializeErrorForTestingPurposes: throwOnDeserializeErrorForTestingPurposes);

      public PrefVal<A> custom<A>(
        string key, A defaultVal, ISerializedRW<A> rw, bool update = true,
        OnDeserializeFailure onDeserializeFailure = OnDeserializeFailure.ReturnDefault,
        bool throwOnDeserializeErrorForTestingPurposes = false
      ) => create(
        key, defaultVal, PrefValRW.custom(rw), update,
        throwOnDeserializeErrorForTestingPurposes ? OnDeserializeFailure.ThrowException : onDeserializeFailure
      );

      public PrefVal<Option<A>> opt<A>(string key, Option<A> defaultVal, ISerializedRW<A> rw, bool update = true) =>
        custom(key, defaultVal, SerializedRW.opt(rw), update);
    }
  }
}
