// Stand-in for the maker's library (com.beltelor.LORVARELLib.Configuration): a config document (JSON) read as a tree of keys through typed parsers that report what fails.
using System;
using System.Collections.Generic;
using System.Text.Json;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using Range = com.beltelor.LORVARELLib.Data.Range;

namespace com.beltelor.LORVARELLib.Configuration {
  // Thrown by ConfigObject's getters; turned back into a parse error by flatMapTry.
  public class ConfigLookupException : Exception {
    public ConfigLookupException(string message) : base(message) { }
  }

  // A JSON object of the config at a path.
  public class ConfigObject {
    public readonly string path;
    readonly JsonElement json;
    public ConfigObject(string path, JsonElement json) { this.path = path; this.json = json; }

    // Keys may be dotted ("a.b") to reach into nested objects. A missing key reads as Undefined.
    public A get<A>(string key, Config.Parser<A> f) {
      var e = json;
      foreach (var part in key.Split('.'))
        e = e.ValueKind == JsonValueKind.Object && e.TryGetProperty(part, out var c) ? c : default;
      var r = f.parse(path == "" ? key : $"{path}.{key}", e);
      return r.isRight ? r.__unsafeGetRight : throw new ConfigLookupException(r.__unsafeGetLeft);
    }

    public string getString(string key) => get(key, Config.stringParser);
    public bool getBool(string key) => get(key, Config.boolParser);
    public int getInt(string key) => get(key, Config.intParser);
    public uint getUInt(string key) => get(key, Config.uintParser);
    public float getFloat(string key) => get(key, Config.floatParser);
    public List<A> getList<A>(string key, Config.Parser<A> parser) => get(key, Config.listParser(parser));
    public Dictionary<K, V> getDict<K, V>(string key, Config.Parser<K> keyParser, Config.Parser<V> valueParser) =>
      get(key, Config.dictParser(keyParser, valueParser));
    // A range is {"from": a, "to": b} or [a, b].
    public Range getIRange(string key) => get(key, Config.rangeParser(Config.intParser, (a, b) => new Range(a, b)));
    public FRange getFRange(string key) => get(key, Config.rangeParser(Config.floatParser, (a, b) => new FRange(a, b)));
    public override string ToString() => $"Config({path}: {json})";
  }

  public static class Config {
    // Reads a value at a path, or says why it can't.
    public class Parser<A> {
      public readonly Fn<string, JsonElement, Either<string, A>> parse;
      public Parser(Fn<string, JsonElement, Either<string, A>> parse) { this.parse = parse; }

      public Parser<B> map<B>(Fn<string, A, B> f) =>
        new Parser<B>((path, e) => parse(path, e).map(a => f(path, a)));

      public Parser<B> flatMap<B>(Fn<string, A, Option<B>> f) => new Parser<B>((path, e) => {
        var r = parse(path, e);
        if (r.isLeft) return F.left<string, B>(r.__unsafeGetLeft);
        var b = f(path, r.__unsafeGetRight);
        return b.isSome ? F.right<string, B>(b.get) : F.left<string, B>($"{path}: can't accept {e}");
      });

      public Parser<B> flatMapTry<B>(Fn<string, A, B> f) => new Parser<B>((path, e) => {
        var r = parse(path, e);
        if (r.isLeft) return F.left<string, B>(r.__unsafeGetLeft);
        try { return F.right<string, B>(f(path, r.__unsafeGetRight)); }
        catch (Exception ex) { return F.left<string, B>(ex is ConfigLookupException ? ex.Message : $"{path}: {ex.Message}"); }
      });
    }

    static Parser<A> of<A>(string what, JsonValueKind kind, Func<JsonElement, (bool, A)> read) => new Parser<A>((path, e) => {
      if (e.ValueKind == kind) {
        var (ok, a) = read(e);
        if (ok) return F.right<string, A>(a);
      }
      return F.left<string, A>(e.ValueKind == JsonValueKind.Undefined ? $"{path}: missing" : $"{path}: expected {what}, got {e}");
    });

    public static readonly Parser<string> stringParser = of("string", JsonValueKind.String, e => (true, e.GetString()));
    public static readonly Parser<int> intParser = of("int", JsonValueKind.Number, e => (e.TryGetInt32(out var v), v));
    public static readonly Parser<uint> uintParser = of("uint", JsonValueKind.Number, e => (e.TryGetUInt32(out var v), v));
    public static readonly Parser<float> floatParser = of("float", JsonValueKind.Number, e => (true, e.GetSingle()));
    public static readonly Parser<bool> boolParser = new Parser<bool>((path, e) =>
      e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False
        ? F.right<string, bool>(e.GetBoolean())
        : F.left<string, bool>($"{path}: expected bool, got {e}"));
    public static readonly Parser<ConfigObject> configParser =
      of("object", JsonValueKind.Object, e => (true, e)).map((path, e) => new ConfigObject(path, e));

    // A missing key or null reads as None.
    public static Parser<Option<A>> opt<A>(Parser<A> p) => new Parser<Option<A>>((path, e) =>
      e.ValueKind == JsonValueKind.Undefined || e.ValueKind == JsonValueKind.Null
        ? F.right<string, Option<A>>(F.none<A>())
        : p.parse(path, e).map(F.some));

    public static Parser<List<A>> listParser<A>(Parser<A> p) => new Parser<List<A>>((path, e) => {
      if (e.ValueKind != JsonValueKind.Array) return F.left<string, List<A>>($"{path}: expected list, got {e}");
      var list = new List<A>();
      var i = 0;
      foreach (var item in e.EnumerateArray()) {
        var r = p.parse($"{path}[{i++}]", item);
        if (r.isLeft) return F.left<string, List<A>>(r.__unsafeGetLeft);
        list.Add(r.__unsafeGetRight);
      }
      return F.right<string, List<A>>(list);
    });

    public static Parser<Dictionary<K, V>> dictParser<K, V>(Parser<K> kp, Parser<V> vp) => new Parser<Dictionary<K, V>>((path, e) => {
      if (e.ValueKind != JsonValueKind.Object) return F.left<string, Dictionary<K, V>>($"{path}: expected object, got {e}");
      var dict = new Dictionary<K, V>();
      foreach (var prop in e.EnumerateObject()) {
        var k = kp.parse($"{path}.{prop.Name}", JsonSerializer.SerializeToElement(prop.Name));
        if (k.isLeft) return F.left<string, Dictionary<K, V>>(k.__unsafeGetLeft);
        var v = vp.parse($"{path}.{prop.Name}", prop.Value);
        if (v.isLeft) return F.left<string, Dictionary<K, V>>(v.__unsafeGetLeft);
        dict[k.__unsafeGetRight] = v.__unsafeGetRight;
      }
      return F.right<string, Dictionary<K, V>>(dict);
    });

    public static Parser<R> rangeParser<A, R>(Parser<A> p, Fn<A, A, R> make) => new Parser<R>((path, e) => {
      JsonElement from = default, to = default;
      if (e.ValueKind == JsonValueKind.Array && e.GetArrayLength() == 2) { from = e[0]; to = e[1]; }
      else if (e.ValueKind == JsonValueKind.Object) { e.TryGetProperty("from", out from); e.TryGetProperty("to", out to); }
      var a = p.parse($"{path}.from", from);
      var b = p.parse($"{path}.to", to);
      return a.isLeft ? F.left<string, R>(a.__unsafeGetLeft)
        : b.isLeft ? F.left<string, R>(b.__unsafeGetLeft)
        : F.right<string, R>(make(a.__unsafeGetRight, b.__unsafeGetRight));
    });

    // Parses a whole config document.
    public static Either<string, A> parse<A>(string json, Parser<A> parser) {
      try {
        using (var doc = JsonDocument.Parse(json)) return parser.parse("", doc.RootElement.Clone());
      }
      catch (JsonException e) { return F.left<string, A>($"not JSON: {e.Message}"); }
    }
  }
}
