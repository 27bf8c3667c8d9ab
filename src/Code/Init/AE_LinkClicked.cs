/*
 * Wraps one clicked URL in an event that builds a separate payload for each analytics service,
 * each keyed on the same "url" value and named link_clicked, except the Crunchy record.
 */
using System.Collections.Generic;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Android.Bindings.com.google.firebase.analytics;
using com.beltelor.LORVARELLib.Extensions;

namespace Assets.Code.Init {
    public class AE_LinkClicked : IConvertableToGAEvent, INamedAnalyticsEvent, IFirebaseEvent, IFlurryEvent, ICrunchyEvent {
        /// <summary>
        /// Stored exactly as given and never checked for null here.
        /// </summary>
        public readonly string url;
        public string eventName => "link_clicked";
        
        public AE_LinkClicked(string url) {
            this.url = url;
        }

        /// <summary>
        /// Google Analytics gets the URL as the second constructor argument, not as a named
        /// parameter.
        /// </summary>
        public GAEvent toGA() => new GAEvent(
            eventName, url
        );

        public IDictionary<string, com.beltelor.LORVARELLib.Functional.OneOf<string, long, double>> firebaseParams() => 
            FirebaseEvent.createEmptyParams().addAnd("url", url.firebaseParam(FirebaseEvent.Trim.NO));

        public IDictionary<string, string> flurryParams() => 
            FlurryEvent.createEmptyParams().addAnd("url", url);

        /// <summary>
        /// Unlike the other payloads, this one is named "link" instead of eventName, and a new
        /// dictionary is built on every read.
        /// </summary>
        public CrunchyData crunchy => new CrunchyData(
            "link",
            new Dictionary<string, string> {
                {"url", url}
            }
        );
    }
}
