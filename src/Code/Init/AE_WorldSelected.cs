/*
 * Describes the player choosing a world, including whether it was still locked, in the form that
 * Google Analytics, Firebase and Flurry expect.
 */
using System.Collections.Generic;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Android.Bindings.com.google.firebase.analytics;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Init
{
    public class AE_WorldSelected : IConvertableToGAEvent, IFirebaseEvent, IFlurryEvent
    {
        public string eventName
        {
            get { return "world_selected"; }
        }

        public readonly string world;
        public readonly bool locked;

        public AE_WorldSelected(string world, bool locked)
        {
            this.world = world;
            this.locked = locked;
        }

        public GAEvent toGA()
        {
            // The lock flag becomes the GA action text, so locked true gives "selected_locked",
            // and the world name is the last argument.
            return new GAEvent(eventName, locked ? "selected_locked" : "selected_unlocked", world);
        }

        public IDictionary<string, OneOf<string, long, double>> firebaseParams()
        {
            return FirebaseEvent.createEmptyParams()
                .addAnd("world", world.firebaseParam(FirebaseEvent.Trim.Trim64))
                .addAnd("locked", locked.ToString().firebaseParam(FirebaseEvent.Trim.Trim64));
        }

        public IDictionary<string, string> flurryParams()
        {
            return FlurryEvent.createEmptyParams()
                .addAnd("world", world)
                .addAnd("locked", locked.ToString());
        }
    }
}
