/*
 * Records a claimed daily reward as a Flurry-only event that carries the claimed day number.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Extensions;

namespace Assets.Code.Init
{
    public class AE_ClaimDailyReward : IFlurryEvent
    {
        public string eventName
        {
            get { return "claim_daily_reward"; }
        }

        public readonly uint dayNumber;

        public AE_ClaimDailyReward(uint dayNumber)
        {
            this.dayNumber = dayNumber;
        }

        public IDictionary<string, string> flurryParams()
        {
            // The unsigned day number is sent as its decimal string, so day 3 becomes "3".
            return FlurryEvent.createEmptyParams().addAnd("day_number", dayNumber.ToString());
        }
    }
}
