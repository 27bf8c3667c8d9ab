/*
 * Caches modified copies of materials. A request with the same base material and an equal
 * modification returns the copy made the first time; otherwise the base is cloned, passed to the
 * modify callback and stored. Lookup scans all entries in order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Code.Utils {
  public class MaterialCache<A> {
    private readonly Act<Material, A> modify;
    private readonly List<MatEntry> list = new List<MatEntry>();

    public MaterialCache(Act<Material, A> modify) {
      this.modify = modify;
    }

    public Material add(Material baseMat, A modification) {
      #pragma warning disable 618
      // Base materials match by instance ID and modifications by Equals, so A needs value equality
      // for repeat requests to hit.
      var baseMatId = baseMat.GetInstanceID();
      foreach (var e in list) {
        if (e.baseMatId == baseMatId && e.modification.Equals(modification)) {
          return e.modifiedMat;
        }
      }

      var entry = new MatEntry { baseMatId = baseMatId, modification = modification };
      var newMat = new Material(baseMat);
      // HideAndDontSave keeps the copy out of the hierarchy and out of saved scenes.
      newMat.hideFlags = HideFlags.HideAndDontSave;
      newMat.name = baseMat.name + " (Cached)";
      modify(newMat, modification);

      entry.modifiedMat = newMat;
      list.Add(entry);

      return entry.modifiedMat;
    }

    class MatEntry {
      public int baseMatId;
      public Material modifiedMat;
      public A modification;
    }
  }
}
