/*
 * Tracks unlocked pony items as a set stored under a PlayerPrefs key given to the constructor. The
 * set is loaded on construction and the whole set is saved whenever a new item is unlocked.
 * Membership depends on PonyItemData's equality and hash code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Logger;
using UnityEngine;

namespace Assets.Code.Pony {  
  public class PonyUnlockables {
    private readonly string prefsName;
    private readonly HashSet<PonyItemData> unlockedItems = new HashSet<PonyItemData>();

    public PonyUnlockables(string prefsName) {
      this.prefsName = prefsName;
      
      loadPrefs();
    }

    public bool isUnlocked(PonyItemData item) {
      return unlockedItems.Contains(item);
    }

    public void unlock(PonyItemData item) {
      // Only a newly added item triggers a save, so repeated unlocks do not rewrite prefs.
      if (!unlockedItems.Contains(item)) {
        unlockedItems.Add(item);
        savePrefs();
      }
    }

    void loadPrefs() {
      var prefs = PlayerPrefs.GetString(prefsName, "");
      try {
        // Empty pieces are dropped, so an empty or missing value yields no items. Parsing runs
        // lazily inside the foreach, so items read before a bad entry stay in the set.
        var unlocked = prefs.Split(new[] {'|'}, StringSplitOptions.RemoveEmptyEntries).Select(item => new PonyItemData(item));

        foreach (var item in unlocked) {
          unlockedItems.Add(item);
        }
      }
      catch (Exception e) {
        Log.d.error("Failed parsing PonyUnlockables. data: " + prefs);
        if (Log.d.isDebug()) Log.d.error(e);
      }
    }

    void savePrefs() {
      var prefs = String.Join("|", unlockedItems.Select(it => it.serialize()).ToArray());

      PlayerPrefs.SetString(prefsName, prefs);
      PlayerPrefs.Save();
    }
  }
}
