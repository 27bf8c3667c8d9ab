/*
 * Sets a Spine slot's RGBA from the first color and stores the second color's RGB in the slot's
 * normal vector.
 */
using Spine;
using UnityEngine;

namespace Code.Extensions {
    public static class SpineExts {
        public static void Set2Colors(this Slot slot, Color color1, Color color2) {
            slot.R = color1.r;
            slot.G = color1.g;
            slot.B = color1.b;
            slot.A = color1.a;
            slot.normal = new Vector3(color2.r, color2.g, color2.b);
        }
    }
}
