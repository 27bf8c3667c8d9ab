/*
 * Describes a purchase that failed for lack of coins as one event for Google Analytics, Firebase
 * and Flurry. Each of the three views is built on demand from the same two readonly strings.
 */
using System.Collections.Generic;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Android.Bindings.com.google.firebase.analytics;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Init
{
    public class AE_NotEnoughCoins : IConvertableToGAEvent, IFirebaseEvent, IFlurryEvent
    {
        public string eventName
        {
            get { return "not_enough_coins"; }
        }

        public readonly string context;
        public readonly string contextItem;

        public AE_NotEnoughCoins(string context, string contextItem)
        {
            this.context = context;
            this.contextItem = contextItem;
        }

        /// <summary>
        /// The context is the second GAEvent argument and the item is the third, after the shared
        /// event name.
        /// </summary>
        public GAEvent toGA()
        {
            return new GAEvent(eventName, context, contextItem);
        }

        public IDictionary<string, OneOf<string, long, double>> firebaseParams()
        {
            // Firebase values go through firebaseParam with the Trim64 option, while the Flurry
            // dictionary below takes the raw strings unchanged.
            return FirebaseEvent.createEmptyParams()
                .addAnd("context", context.firebaseParam(FirebaseEvent.Trim.Trim64))
.addAnd("context_item", contextItem.firebaseParam(FirebaseEvent.Trim.Trim64));
        }

        public IDictionary<string, string> flurryParams()
        {
            return FlurryEvent.createEmptyParams()
                .addAnd("context", context)
                .addAnd("context_item", contextItem);
        }
    }
}
