/*
 * Rotates a time-limited world unlock once a week. When the stored expiry date has passed, it
 * advances a saved world index, sets the new expiry to the next Friday and unlocks that world
 * until then. Both the index and the expiry are player preferences, so the rotation carries over
 * between sessions.
 */
using System;
using System.Collections.Immutable;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.GamePlugins
{
    public static class WorldUnlocker
    {
        public static void unlockWorldIfNeeded(ImmutableArray<WorldModel> wModels) {
            // On first run this also passes, because the expiry defaults to today's date.
            if (worldUnlockedTill.value <= DateTime.Now.Date) {
                foreach (var idx in nextWorldIdx(wModels)) {
                    worldUnlockedTill.value = getNextDayOfTheWeek(CHANGE_ON_WEEKDAY);
                    unlockedWorldIdx.value = idx;

                    wModels[unlockedWorldIdx.value].unlockTimed(worldUnlockedTill.value);

                }
            } 
        }

        static Option<int> nextWorldIdx(ImmutableArray<WorldModel> wModels) => 
            nextWorldIdx(unlockedWorldIdx.value, wModels.Length);

        /// <summary>
        /// Index 0 is never chosen, and two or fewer worlds give None. With 5 worlds and current
        /// index 4, (4+1)%5 is 0, which is raised to 1.
        /// </summary>
        public static Option<int> nextWorldIdx(int currentUnlockedWorldIdx, int worldCount) =>
            worldCount <= 2
                ? Option<int>.None
                : Math.Max(1, (currentUnlockedWorldIdx + 1) % worldCount).some();

        /// <summary>
        /// Previews the world the next rotation would pick, paired with the current expiry, but
        /// only if that world is in the array and still locked.
        /// </summary>
        public static Option<Tpl<DateTime, WorldModel>> needNotification(ImmutableArray<WorldModel> wModels) {
            return nextWorldIdx(wModels)
                .flatMap(idx => wModels.get(idx))
                .filter(wm => !wm.isUnlocked)
                .map(wm => F.t(worldUnlockedTill.value, wm));
        }

        static readonly PrefVal<int> unlockedWorldIdx =
            PrefVal.player.integer("unlocked-world-idx", 0);
        static readonly PrefVal<DateTime> worldUnlockedTill =
            PrefVal.player.dateTime("world-unlocked-till", DateTime.Now.Date);
        const DayOfWeek CHANGE_ON_WEEKDAY = DayOfWeek.Friday;

        static DateTime getNextDayOfTheWeek(DayOfWeek day) {
            var now = DateTime.Now;
            var today = now.Date;
            // The gap is always 1 to 7 days, never 0. On a Friday the result is the following
            // Friday; on a Wednesday, (3-5+7)%7 = 5, so the gap is 2 days.
            var difference = 7 - ((now.DayOfWeek - day + 7) % 7);
            return today.AddDays(difference);
        }
    }
}
