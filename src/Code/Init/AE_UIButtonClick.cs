/*
 * Describes a UI button press for Google Analytics, Firebase and Flurry. The button name is
 * required, and the context string may be left out by passing null to the constructor.
 */
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Android.Bindings.com.google.firebase.analytics;
using System.Collections.Generic;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Init
{
    public class AE_UIButtonClick : IConvertableToGAEvent, IFirebaseEvent, IFlurryEvent
    {
        public string eventName
        {
            get { return "ui_button_click"; }
        }


        public readonly string buttonName;
        public readonly Option<string> context;

        public AE_UIButtonClick(string buttonName, string context = null)
        {
            this.buttonName = buttonName;
            // The nullable argument is wrapped once here, and each exporter below reads it through
            // Option methods instead of checking for null.
            this.context = context.opt();
        }

        public GAEvent toGA()
        {
            // The context fills the second GAEvent slot and the button name the third, with
            // getOrNull unwrapping the optional context.
            return new GAEvent(eventName, context.getOrNull(), buttonName);
        }

        public IDictionary<string, OneOf<string, long, double>> firebaseParams()
        {
            return FirebaseEvent.createEmptyParams()
                .addAnd("button_name", buttonName.firebaseParam(FirebaseEvent.Trim.Trim64))
                .addOptAnd("context", context.map(a => a.firebaseParam(FirebaseEvent.Trim.Trim64)));
        }

        public IDictionary<string, string> flurryParams()
        {
            return FlurryEvent.createEmptyParams().addAnd("button_name", buttonName)
                .addOptAnd("context", context);
        }
    }
}
