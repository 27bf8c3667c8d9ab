/*
 * Runs the base ads initialisation and then, if the kids config enables day unlocks, temporarily
 * unlocks one world chosen by the day of the year.
 */
using System;
using UnityEngine;
using System.Collections.Immutable;
using Assets.Code.Configuration;
using Assets.Code.MiniGames;
using Assets.Code.Models;
using Assets.Code.Screens.enums;
using Assets.Code.Utils;
using com.beltelor.LORVARELLib.Extensions;

namespace Assets.Code.Init
{
    public class AdsInitPartFKRs : AdsInitPart
    {
        private readonly ImmutableArray<WorldModel> wModels;
        private readonly FKRsGameConfig gameConfig;

        public AdsInitPartFKRs(
            AdsInitPartArgs args, ImmutableArray<WorldModel> wModels, FKRsGameConfig gameConfig
        ) : base(args, ImmutableArray<ScreensEnum>.Empty) {
            this.wModels = wModels;
            this.gameConfig = gameConfig;
        }

        public override void init()
        {
            base.init();
            if (gameConfig.generalKids.dayUnlocks) doDayUnlocks(wModels);
        }

        private static void doDayUnlocks(ImmutableArray<WorldModel> wModels)
        {
            var now = System.DateTime.Now;
            var dayOfYear = now.DayOfYear;
            // Rotates through the worlds by local day of year, so day 45 with 4 worlds gives index
            // 1. An empty array makes the modulo throw DivideByZeroException.
            var modelIndex = dayOfYear % wModels.Length;
            var wModel = wModels[modelIndex];

            // Counts the seconds to local midnight, so at 10:15:20 this is 40 + 44*60 + 13*3600 =
            // 49480.
            int secondsTillTomorrow = 60 - now.Second;
            secondsTillTomorrow += (59 - now.Minute) * 60;
            secondsTillTomorrow += (23 - now.Hour) * 60 * 60;

            wModel.unlockTimed(secondsTillTomorrow);
        }
    }
}
