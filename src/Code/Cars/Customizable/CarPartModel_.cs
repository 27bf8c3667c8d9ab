/*
 * Serializer for either a string set or a boolean; sets are written as arrays and read back into
 * hash sets, dropping duplicates and order.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using static com.beltelor.LORVARELLib.Data.SerializedRW;

namespace Assets.Code.Cars.Customizable {
  public static class CarPartModel_ {
    public static readonly ISerializedRW<Either<ImmutableHashSet<string>, bool>> rw = either(
      immutableArray(str).map(arr =>
        ImmutableHashSet.ToImmutableHashSet((IEnumerable<string>) arr).some()
      , a => a.ToImmutableArray()),
      boolean
    );
  }
}
