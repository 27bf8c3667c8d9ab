/*
 * Holds one car's wheel, accessory and body part choices, each grouped by part type, along with
 * its accessory slots, and gives that bundle value-style equality. The constructor stores the
 * given maps and slots as they are. isCustomizable scans those maps, and GetHashCode, Equals and
 * the == and != operators all work over the same four fields.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using Assets.Code.Cars.Customizable;
using UnityEngine;

namespace Assets.Code.Models
{
    public class FitPartsData : IEquatable<FitPartsData>
    {
        public readonly IDictionary<CarPartType, ImmutableList<CarPartModel<WheelPartBinding>>> wheels;
        public readonly IDictionary<CarPartType, ImmutableList<CarPartModel<AccessoryPartBinding>>> accessories;
        public readonly IDictionary<CarPartType, ImmutableList<CarPartModel<BodyPartBinding>>> bodies;
        public readonly CarSlots accessorySlots;
        /// <summary>
        /// True as soon as any part type in any of the three maps lists two or more models. A type
        /// with exactly one model leaves nothing to choose, and all-empty maps give false.
        /// </summary>
        public bool isCustomizable => wheels.Any(a => a.Value.Count > 1)
                                      || accessories.Any(a => a.Value.Count > 1)
                                      || bodies.Any(a => a.Value.Count > 1);

        public FitPartsData(
            IDictionary<CarPartType, ImmutableList<CarPartModel<WheelPartBinding>>> wheels,
            IDictionary<CarPartType, ImmutableList<CarPartModel<AccessoryPartBinding>>> accessories,
            IDictionary<CarPartType, ImmutableList<CarPartModel<BodyPartBinding>>> bodies,
            CarSlots accessorySlots)
        {
            this.wheels = wheels;
            this.accessories = accessories;
            this.bodies = bodies;
            this.accessorySlots = accessorySlots;
        }

        public override string ToString()
        {
            return $"FitPartsData(wheels: {wheels}, accessories: {accessories}, bodies: {bodies}, accessorySlots: {accessorySlots})";
        }

        public override int GetHashCode()
        {
            int hashCode = 0;
            unchecked
            {
                // Each field in a fixed order multiplies the running value by 397 and XORs in its
                // own hash, with null counting as 0. Unchecked lets large products wrap.
                hashCode = (hashCode * 397) ^ (wheels == null ? 0 : wheels.GetHashCode());
                hashCode = (hashCode * 397) ^ (accessories == null ? 0 : accessories.GetHashCode());
                hashCode = (hashCode * 397) ^ (bodies == null ? 0 : bodies.GetHashCode());
                hashCode = (hashCode * 397) ^ (accessorySlots == null ? 0 : accessorySlots.GetHashCode());
            }

            return hashCode;
        }

        public bool Equals(FitPartsData other)
        {
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            // Static object.Equals counts two null maps as equal and otherwise defers to the first
            // map's own Equals.
            return Equals(wheels, other.wheels) && Equals(accessories, other.accessories)
                   && Equals(bodies, other.bodies) && accessorySlots.Equals(other.accessorySlots);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Null and same-reference cases return early above. Only a FitPartsData reaches the
            // typed field-by-field comparison.
            return obj is FitPartsData && Equals((FitPartsData) obj);
        }

        public static bool operator ==(FitPartsData left, FitPartsData right)
        {
            // Static object.Equals settles nulls on either side before calling the Equals(object)
            // override.
            return Equals(left, right);
        }

        public static bool operator !=(FitPartsData left, FitPartsData right)
        {
            return !Equals(left, right);
        }
    }
}
