// Stand-in for the maker's game framework (com.beltelor.LORVARELGame.Data): player age, gender, geocoding result and session data.
using System;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.Data {
  public readonly struct Age {
    public readonly int years;
    public Age(int years) { this.years = years; }

    public static Either<string, Age> calculate(DateTime bornOn, DateTime now) {
      if (bornOn > now) return $"Born in the future: {bornOn}";
      var years = now.Year - bornOn.Year;
      if (now < bornOn.AddYears(years)) years--;
      return new Age(years);
    }

    public override string ToString() => $"Age({years})";
  }

  public enum Gender : byte { Female, Male }

  public class GeocodeResult {
    public readonly string countryCode;
    public GeocodeResult(string countryCode) { this.countryCode = countryCode; }
    public override string ToString() => $"GeocodeResult({countryCode})";
  }
}

namespace com.beltelor.LORVARELGame.Data {
  using com.beltelor.LORVARELLib.Data;

  public class LastSessionData {
    public readonly DateTime lastBootup, lastActivity;

    public LastSessionData(DateTime lastBootup, DateTime lastActivity) {
      this.lastBootup = lastBootup;
      this.lastActivity = lastActivity;
    }

    public static LastSessionData now => new LastSessionData(DateTime.Now, DateTime.Now);
    public LastSessionData withLastBootup(DateTime t) => new LastSessionData(t, lastActivity);
    public LastSessionData withLastActivity(DateTime t) => new LastSessionData(lastBootup, t);

    public static readonly ISerializedRW<LastSessionData> serializedRW = SerializedRW.lambda(
      (LastSessionData d) => {
        var a = SerializedRW.dateTime.serialize(d.lastBootup);
        var b = SerializedRW.dateTime.serialize(d.lastActivity);
        var res = new byte[a.Length + b.Length];
        a.CopyTo(res, 0);
        b.CopyTo(res, a.Length);
        return res;
      },
      (bytes, i) => SerializedRW.dateTime.deserialize(bytes, i).flatMap(a =>
        SerializedRW.dateTime.deserialize(bytes, i + a.bytesRead).map(b => new DeserializeInfo<LastSessionData>(
          new LastSessionData(a.value, b.value), a.bytesRead + b.bytesRead
        ))
      )
    );

    public override string ToString() => $"LastSessionData(lastBootup: {lastBootup}, lastActivity: {lastActivity})";
  }
}
