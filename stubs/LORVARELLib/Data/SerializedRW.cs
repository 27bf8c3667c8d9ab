// Stand-in for the maker's library (com.beltelor.LORVARELLib.Data): ISerializedRW, values to bytes and back.
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Data {
  public readonly struct DeserializeInfo<A> {
    public readonly A value;
    public readonly int bytesRead;
    public DeserializeInfo(A value, int bytesRead) { this.value = value; this.bytesRead = bytesRead; }
  }

  public interface ISerializedRW<A> {
    byte[] serialize(A a);
    Option<DeserializeInfo<A>> deserialize(byte[] data, int startIndex);
  }

  public static class SerializedRW {
    sealed class Lambda<A> : ISerializedRW<A> {
      readonly Func<A, byte[]> ser;
      readonly Func<byte[], int, Option<DeserializeInfo<A>>> de;
      public Lambda(Func<A, byte[]> ser, Func<byte[], int, Option<DeserializeInfo<A>>> de) { this.ser = ser; this.de = de; }
      public byte[] serialize(A a) => ser(a);
      public Option<DeserializeInfo<A>> deserialize(byte[] data, int startIndex) {
        try { return de(data, startIndex); }
        catch (Exception) { return Option<DeserializeInfo<A>>.None; }
      }
    }

    public static ISerializedRW<A> lambda<A>(Func<A, byte[]> ser, Func<byte[], int, Option<DeserializeInfo<A>>> de) =>
      new Lambda<A>(ser, de);

    static Option<DeserializeInfo<A>> info<A>(A a, int bytes) => new Option<DeserializeInfo<A>>(new DeserializeInfo<A>(a, bytes));

    public static readonly ISerializedRW<int> integer = lambda(
      (int i) => BitConverter.GetBytes(i), (d, i) => info(BitConverter.ToInt32(d, i), 4)
    );
    public static readonly ISerializedRW<uint> uinteger = lambda(
      (uint i) => BitConverter.GetBytes(i), (d, i) => info(BitConverter.ToUInt32(d, i), 4)
    );
    public static readonly ISerializedRW<long> lng = lambda(
      (long i) => BitConverter.GetBytes(i), (d, i) => info(BitConverter.ToInt64(d, i), 8)
    );
    public static readonly ISerializedRW<byte> byte_ = lambda(
      (byte b) => new[] { b }, (d, i) => info(d[i], 1)
    );
    public static readonly ISerializedRW<bool> boolean = lambda(
      (bool b) => new[] { b ? (byte) 1 : (byte) 0 },
      (d, i) => d[i] <= 1 ? info(d[i] == 1, 1) : Option<DeserializeInfo<bool>>.None
    );
    public static readonly ISerializedRW<string> str = lambda(
      (string s) => concat(integer.serialize(Encoding.UTF8.GetByteCount(s)), Encoding.UTF8.GetBytes(s)),
      (d, i) => {
        var len = BitConverter.ToInt32(d, i);
        return len < 0 || i + 4 + len > d.Length
          ? Option<DeserializeInfo<string>>.None : info(Encoding.UTF8.GetString(d, i + 4, len), 4 + len);
      }
    );
    public static readonly ISerializedRW<DateTime> dateTime = lng.map(l => DateTime.FromBinary(l).some(), d => d.ToBinary());

    static byte[] concat(params byte[][] parts) {
      var res = new List<byte>();
      foreach (var p in parts) res.AddRange(p);
      return res.ToArray();
    }

    public static ISerializedRW<B> map<A, B>(this ISerializedRW<A> rw, Func<A, Option<B>> deserializeMap, Func<B, A> serializeMap) =>
      lambda(
        (B b) => rw.serialize(serializeMap(b)),
        (d, i) => rw.deserialize(d, i).flatMap(inf => deserializeMap(inf.value).map(b => new DeserializeInfo<B>(b, inf.bytesRead)))
      );

    public static ISerializedRW<Option<A>> opt<A>(this ISerializedRW<A> rw) => lambda(
      (Option<A> o) => o.isSome ? concat(new byte[] { 1 }, rw.serialize(o.__unsafeGetValue)) : new byte[] { 0 },
      (d, i) => d[i] == 0 ? info(Option<A>.None, 1)
        : d[i] == 1 ? rw.deserialize(d, i + 1).map(inf => new DeserializeInfo<Option<A>>(inf.value.some(), inf.bytesRead + 1))
        : Option<DeserializeInfo<Option<A>>>.None
    );

    public static ISerializedRW<Either<A, B>> either<A, B>(ISerializedRW<A> aRw, ISerializedRW<B> bRw) => lambda(
      (Either<A, B> e) => e.fold(a => concat(new byte[] { 0 }, aRw.serialize(a)), b => concat(new byte[] { 1 }, bRw.serialize(b))),
      (d, i) => d[i] == 0
        ? aRw.deserialize(d, i + 1).map(inf => new DeserializeInfo<Either<A, B>>(new Either<A, B>(inf.value), inf.bytesRead + 1))
        : d[i] == 1
        ? bRw.deserialize(d, i + 1).map(inf => new DeserializeInfo<Either<A, B>>(new Either<A, B>(inf.value), inf.bytesRead + 1))
        : Option<DeserializeInfo<Either<A, B>>>.None
    );

    public static ISerializedRW<ImmutableArray<A>> immutableArray<A>(ISerializedRW<A> rw) => lambda(
      (ImmutableArray<A> arr) => {
        var parts = new List<byte[]> { integer.serialize(arr.Length) };
        foreach (var a in arr) parts.Add(rw.serialize(a));
        return concat(parts.ToArray());
      },
      (d, i) => {
        var count = BitConverter.ToInt32(d, i);
        if (count < 0) return Option<DeserializeInfo<ImmutableArray<A>>>.None;
        var b = ImmutableArray.CreateBuilder<A>(count);
        var read = 4;
        for (var n = 0; n < count; n++) {
          var inf = rw.deserialize(d, i + read);
          if (inf.isNone) return Option<DeserializeInfo<ImmutableArray<A>>>.None;
          b.Add(inf.__unsafeGetValue.value);
          read += inf.__unsafeGetValue.bytesRead;
        }
        return info(b.MoveToImmutable(), read);
      }
    );

    public static ISerializedRW<R> and<A1, A2, A3, A4, R>(
      ISerializedRW<A1> rw1, ISerializedRW<A2> rw2, ISerializedRW<A3> rw3, ISerializedRW<A4> rw4,
      Func<A1, A2, A3, A4, R> mapper, Func<R, A1> get1, Func<R, A2> get2, Func<R, A3> get3, Func<R, A4> get4
    ) => lambda(
      (R r) => concat(rw1.serialize(get1(r)), rw2.serialize(get2(r)), rw3.serialize(get3(r)), rw4.serialize(get4(r))),
      (d, i) => {
        var read = 0;
        bool next<A>(ISerializedRW<A> rw, out A a) {
          var inf = rw.deserialize(d, i + read);
          a = inf.isSome ? inf.__unsafeGetValue.value : default;
          if (inf.isSome) read += inf.__unsafeGetValue.bytesRead;
          return inf.isSome;
        }
        return next(rw1, out var a1) && next(rw2, out var a2) && next(rw3, out var a3) && next(rw4, out var a4)
          ? info(mapper(a1, a2, a3, a4), read) : Option<DeserializeInfo<R>>.None;
      }
    );
  }

  public static class SerializedRWExts {
    public static ISerializedRW<ImmutableArray<A>> immutableArray<A>(this ISerializedRW<A> rw) => SerializedRW.immutableArray(rw);
  }
}
