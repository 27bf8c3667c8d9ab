/*
 * Derives feature flags from pro status, the all-worlds flag, the platform and a reactive
 * everything-unlocked value.
 */
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

using UnityEngine;

namespace Assets.Code.Init {
  public class UnlockedFeatures {
    public readonly IRxVal<bool> unlockedAllWorldsAndCars, unlockedAllWorlds, canBuyCoins, rewardedVideosEnabled;
    public readonly bool weeklyWorldUnlock, unlockNextWorldAfterCompletingAllLevels, showExternalLinks;

    public UnlockedFeatures(
      IRxVal<bool> unlockedAllWorldsAndCars, bool isProVersion, bool allWorldsUnlocked,
      RuntimePlatform platform
    ) {
      this.unlockedAllWorldsAndCars = unlockedAllWorldsAndCars;
      // If all worlds are already unlocked this is a constant true; otherwise it follows
      // unlockedAllWorldsAndCars.
      unlockedAllWorlds = allWorldsUnlocked
        ? RxVal.cached(true)
        : unlockedAllWorldsAndCars;
      // Pro never buys coins; otherwise coins can be bought only while not everything is unlocked.
      canBuyCoins = isProVersion
        ? RxVal.cached(false)
        : unlockedAllWorldsAndCars.map(everythingUnlocked => !everythingUnlocked);
      // Rewarded videos share the coin-buying value exactly.
      rewardedVideosEnabled = canBuyCoins;

      weeklyWorldUnlock = !isProVersion;
      // Only pro versions that have not already unlocked all worlds get this.
      unlockNextWorldAfterCompletingAllLevels = isProVersion && !allWorldsUnlocked;

      // External links are hidden only for the pro version on iPhone.
      showExternalLinks = !(platform == RuntimePlatform.IPhonePlayer && isProVersion);
    }
  }
}
