/*
 * Wraps an immutable list of car part slots, finds the slot that accepts a given part type, and
 * gives the wrapper value equality, so that two instances compare and hash by their slot lists.
 */
using System;
using Assets.Code.Cars.Customizable;
using com.beltelor.LORVARELLib.Functional;
using System.Collections.Immutable;
using com.beltelor.LORVARELLib.Extensions;
using UnityEngine;

namespace Assets.Code.Models {
  public class CarSlots : IEquatable<CarSlots> {
    public readonly ImmutableList<CarPartSlot> slots;

    /// <summary>
    /// Returns the first slot, in list order, whose types contain the given type, or an empty
    /// option if no slot does; when several slots accept a type, the earlier one wins.
    /// </summary>
    public Option<CarPartSlot> getSlotForType(CarPartType type) => slots.find(s => s.contains(type));

    public CarSlots(ImmutableList<CarPartSlot> slots) {
      this.slots = slots;
    }

    public override string ToString() {
      return "CarSlots(slots: " + slots + ")";
    }

    public override int GetHashCode() {
      unchecked {
        int hashCode = 0;
        hashCode = (hashCode*397) ^ (slots != null ? slots.GetHashCode() : 0);
        return hashCode;
      }
    }

    public bool Equals(CarSlots other) {
      // Equality is whatever the list type's own Equals decides for the two slot lists.
      return slots.Equals(other.slots);
    }

    public override bool Equals(object obj) {
      if (ReferenceEquals(null, obj)) return false;
      if (ReferenceEquals(this, obj)) return true;
      return obj is CarSlots && Equals((CarSlots) obj);
    }

    /// <summary>
    /// The static object.Equals settles the cases where one or both sides are null, and only then
    /// calls the overridden Equals(object), so this operator does not call itself.
    /// </summary>
    public static bool operator ==(CarSlots left, CarSlots right) {
      return Equals(left, right);
    }

    public static bool operator !=(CarSlots left, CarSlots right) {
      return !Equals(left, right);
    }
  }
}
