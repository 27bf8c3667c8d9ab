/*
 * Models one car's unlock state and part customization, both persisted in player prefs.
 * createFactory caches one model per binding. The constructor derives isUnlocked from a saved flag
 * and a global unlock signal. When customization data is present, it loads the saved part
 * selection through a serializer that stores part pref keys; otherwise the car uses its default
 * parts. The editor methods group the parts that fit the car's slots by type, and updateCar writes
 * a new selection back to the pref, from which currentCarParts is mapped.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Cars;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Init;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using static Assets.Code.Init.ModelsInitPart;
using static com.beltelor.LORVARELLib.Functional.F;

namespace Assets.Code.Models {
  public class CarsSkinModel {
    #region Factory

    /// <summary>
    /// Produced by createFactory; resolves a binding to its model.
    /// </summary>
    public delegate CarsSkinModel Factory(CarBinding binding);

    #endregion

    /// <summary>
    /// None when no customization data was supplied; updateCar then does nothing.
    /// </summary>
    readonly Option<Customization> customization;
    /// <summary>
    /// Persisted under "car-permanent|" plus the binding's unique identifier, defaulting to false.
    /// </summary>
    readonly PrefVal<bool> _isUnlocked;
    /// <summary>
    /// True while either the saved permanent flag or the global everything-unlocked signal is true.
    /// </summary>
    public readonly IRxVal<bool> isUnlocked;
    public readonly CarBinding binding;

    /// <summary>
    /// Reactive parts currently shown for the car: the saved selection when customization exists
    /// and one is stored, else the default parts.
    /// </summary>
    public readonly CurrentlyUsedCarParts currentCarParts;

    /// <summary>
    /// Each returned factory keeps its own cache, so asking it twice for an equal binding gives the
    /// same instance, while two factories never share models.
    /// </summary>
    public static Factory createFactory(
      Option<CustomizationInitData> customizationData,
      IRxVal<bool> everythingInGameUnlocked
    ) {
      // Entries are only ever added; the cache keeps every model it has created.
      var cache = new Dictionary<CarBinding, CarsSkinModel>();
      return _ => cache.getOrUpdate(
        _,
        () => new CarsSkinModel(_, customizationData, everythingInGameUnlocked)
      );
    }

    CarsSkinModel(
      CarBinding binding,
      Option<CustomizationInitData> customizationData,
      IRxVal<bool> everythingInGameUnlocked
    ) {
      this.binding = binding;
      // Prefixed so it does not collide with the parts pref, which uses the bare unique
      // identifier.
      _isUnlocked = PrefVal.player.boolean(
        "car-permanent|" + binding.uniqueIdentifier, false
      );
      // F.or2 combines the two flags, so turning the global unlock off still leaves permanently
      // unlocked cars unlocked.
      isUnlocked = _isUnlocked.zip(everythingInGameUnlocked, F.or2);
      (customization, currentCarParts) = customizationData.fold(
        () => t(
          F.none<Customization>(),
          new CurrentlyUsedCarParts(RxVal.a(carSprites.defaultCarParts()))
        ),
        data => {
          // The serializer is built from the default parts plus the shared parts, so a stored key
          // reads back only if a part with that pref key is in this set.
          var partsModel = PrefVal.player.custom(
            binding.uniqueIdentifier,
            F.none<CarSprites.PartModelsForSingleCar>(),
            savedCarRw(getAllParts(carSprites, data.some(), data.cfg.partUnlocksForAllCarsCfg))
          );
          // A missing saved selection falls back to the sprites' default parts; a saved one is
          // converted to the parts shown on the car.
          var partsForSingleCar = partsModel.map(
            maybePartModel => maybePartModel.fold(
              carSprites.defaultCarParts,
              a => a.partsForSingleCar()
            )
          );
          var carPartsUsed = new CurrentlyUsedCarParts(partsForSingleCar);
          var savedParts = new CurrentSavedCarParts(partsModel);
          return t(new Customization(data, savedParts).some(), carPartsUsed);
        }
      );
    }

    CarSprites carSprites => binding.sprites;
    /// <summary>
    /// Writes the persisted flag, so isUnlocked turns true regardless of the global signal.
    /// </summary>
    public void unlockPermanently() => _isUnlocked.value = true;

    #region Car Editor logic

    [PublicAPI]
    public FitPartsData getFitPartData(CarSprites sprites, PartUnlocksForAllCarsCfg cfg) {
      var allParts    = getAllParts(sprites, customization.map(_ => _.initData), cfg);
      var allSlots    = sprites.allSlots;
      return new FitPartsData(
        wheels: getFitPartsForType(allParts.wheelPartModels, allSlots),
        accessories: getFitPartsForType(allParts.accessoryPartModels, allSlots),
        bodies: getFitPartsForType(allParts.bodyPartModels, allSlots),
        accessorySlots: allSlots
      );
    }

    [PublicAPI]
    public void updateCar(CarSprites.PartModelsForSingleCar partModels) {
      // Iterating the Option runs the body only when customization exists. Setting the pref
      // updates currentCarParts through the map built in the constructor.
      foreach (var c in customization) c.currentSavedCarParts.parts.value = partModels.some();
    }

    /// <summary>
    /// The shared parts come in through an Option, so the result is just the defaults when there is
    /// no init data.
    /// </summary>
    static CarPartModels getAllParts(
      CarSprites sprites, Option<CustomizationInitData> initData, PartUnlocksForAllCarsCfg cfg
    ) => sprites.allDefaultPartModels(cfg) + initData.map(a => a.sharedCarPartModels);

    /// <summary>
    /// Keeps parts whose type is accepted by at least one slot, then groups them by type. For
    /// example, if no slot accepts a given wheel type, those wheels are dropped and that type gets
    /// no key in the result.
    /// </summary>
    static IDictionary<CarPartType, ImmutableList<CarPartModel<Binding>>> getFitPartsForType<Binding>(
      IEnumerable<CarPartModel<Binding>> parts, CarSlots allSlots
    ) where Binding : CarPartBinding => parts
     .Where(_ => allSlots.slots.Any(s => s.contains(_.binding.type)))
     .GroupBy(
        a => a.binding.type, a => a,
        (k, v) => new KeyValuePair<CarPartType, ImmutableList<CarPartModel<Binding>>>(k, v.ToImmutableList())
      )
     .toDict();
    #endregion

    #region SerializedRW

    /// <summary>
    /// Only the part's pref key is stored; reading returns the first part whose pref key equals the
    /// saved string.
    /// </summary>
    static ISerializedRW<CarPartModel<Binding>> carPartDataRw<Binding>(
      IEnumerable<CarPartModel<Binding>> parts
    ) where Binding : CarPartBinding => SerializedRW.str.map(
      savedKey => parts.find(part => part.prefKey == savedKey),
      part => part.prefKey
    );

    static ISerializedRW<Option<CarPartModel<Binding>>> carPartDataOptRw<Binding>(
      IEnumerable<CarPartModel<Binding>> parts
    ) where Binding : CarPartBinding => carPartDataRw(parts).opt();

    /// <summary>
    /// Stored as an array. Converting it to a list always yields Some, so this step cannot fail
    /// reading on its own.
    /// </summary>
    static ISerializedRW<ImmutableList<CarPartModel<Binding>>> partArrayRw<Binding>(
      IEnumerable<CarPartModel<Binding>> parts
    ) where Binding : CarPartBinding => carPartDataRw(parts).immutableArray().map(
      a => a.ToImmutableList().some(),
      a => a.ToImmutableArray()
    );

    static ISerializedRW<Option<CarSprites.PartModelsForSingleCar>> savedCarRw(CarPartModels parts) {
      // One serializer serves both the right and the left wheels.
      var wheelRw = carPartDataOptRw(parts.wheelPartModels);
      // The serializer order (body, right wheels, left wheels, accessories) matches the
      // constructor's argument order and the order of the four getters below.
      return SerializedRW.and(
        carPartDataRw(parts.bodyPartModels),
        wheelRw, wheelRw,
        partArrayRw(parts.accessoryPartModels),
        (body, rightWheels, leftWheels, accessories) =>
          new CarSprites.PartModelsForSingleCar(body, rightWheels, leftWheels, accessories),
        p => p.body,
        p => p.rightWheels,
        p => p.leftWheels,
        p => p.accessories
      ).opt();
    }
    #endregion

    #region Value objects

    /// <summary>
    /// Wraps the reactive current parts; equality and hashing defer to the wrapped value.
    /// </summary>
    public struct CurrentlyUsedCarParts
      : IEquatable<CurrentlyUsedCarParts> {
      public readonly IRxVal<CarSprites.PartsForSingleCar> parts;

      public CurrentlyUsedCarParts(IRxVal<CarSprites.PartsForSingleCar> parts) { this.parts = parts; }

      #region Equality members

      public override string ToString() => $"{nameof(CurrentlyUsedCarParts)}(" +
                                           $"{nameof(parts)}: {parts}" +
                                           ")";


      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          // With a seed of 0, (0 * 397) ^ h is just h, so the result equals the wrapped value's
          // hash, or 0 when it is null.
          hashCode = (hashCode * 397) ^ (parts == null ? 0 : parts.GetHashCode());
          return hashCode;
        }
      }

      public bool Equals(CurrentlyUsedCarParts other) => parts.Equals(other.parts);

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is CurrentlyUsedCarParts && Equals((CurrentlyUsedCarParts) obj);
      }

      public static bool operator ==(CurrentlyUsedCarParts left, CurrentlyUsedCarParts right) =>
        left.Equals(right);

      public static bool operator !=(CurrentlyUsedCarParts left, CurrentlyUsedCarParts right) =>
        !left.Equals(right);

      #endregion
    }

    /// <summary>
    /// Pairs the init data with the writable saved-parts pref; it exists only when customization
    /// data was supplied.
    /// </summary>
    public class Customization : IEquatable<Customization> {
      public readonly CustomizationInitData initData;
      public readonly CurrentSavedCarParts currentSavedCarParts;

      public Customization(
        CustomizationInitData initData,
        CurrentSavedCarParts currentSavedCarParts
      ) {
        this.initData            = initData;
        this.currentSavedCarParts = currentSavedCarParts;
      }

      #region Equality members

      public override string ToString() {
        return "Customization(" +
               $"{nameof(initData)}: {initData}, " +
               $"{nameof(currentSavedCarParts)}: {currentSavedCarParts}" +
               ")";
      }

      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          // Each step multiplies the previous result by 397 and XORs in the next field, so
          // swapping the two fields gives a different hash.
          hashCode = (hashCode * 397) ^ initData.GetHashCode();
          hashCode = (hashCode * 397) ^ currentSavedCarParts.GetHashCode();
          return hashCode;
        }
      }

      public bool Equals(Customization other) => initData.Equals(other.initData)
                                                 && currentSavedCarParts.Equals(other.currentSavedCarParts);

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        if (ReferenceEquals(this, obj)) return true;
        return obj is Customization && Equals((Customization) obj);
      }

      /// <summary>
      /// The static object.Equals returns true for two nulls and false for one null before it calls
      /// the instance Equals.
      /// </summary>
      public static bool operator ==(Customization left, Customization right) => Equals(left, right);
      public static bool operator !=(Customization left, Customization right) => !Equals(left, right);
      #endregion
    }

    /// <summary>
    /// Wraps the writable pref holding the saved selection; updateCar assigns to it.
    /// </summary>
    public struct CurrentSavedCarParts
      : IEquatable<CurrentSavedCarParts> {
      public readonly PrefVal<Option<CarSprites.PartModelsForSingleCar>> parts;

      public CurrentSavedCarParts(PrefVal<Option<CarSprites.PartModelsForSingleCar>> parts) { this.parts = parts; }

      #region Equality members

      public override string ToString() => $"{nameof(CurrentSavedCarParts)}(" +
                                           $"{nameof(parts)}: {parts}" +
                                           ")";


      public override int GetHashCode() {
        unchecked {
          var hashCode = 0;
          // As in CurrentlyUsedCarParts, the hash is the wrapped pref's hash, or 0 when it is
          // null.
          hashCode = (hashCode * 397) ^ (parts == null ? 0 : parts.GetHashCode());
          return hashCode;
        }
      }

      public bool Equals(CurrentSavedCarParts other) => parts.Equals(other.parts);

      public override bool Equals(object obj) {
        if (ReferenceEquals(null, obj)) return false;
        return obj is CurrentSavedCarParts && Equals((CurrentSavedCarParts) obj);
      }

      public static bool operator ==(CurrentSavedCarParts left, CurrentSavedCarParts right) =>
        left.Equals(right);

      public static bool operator !=(CurrentSavedCarParts left, CurrentSavedCarParts right) =>
        !left.Equals(right);

      #endregion
    }
    #endregion
  }
}
