/*
 * Describes the outcome of an attempt to unlock a world, including the payment method and the
 * price, for Google Analytics, Firebase and Flurry. Each exporter reads the same four readonly
 * fields set by the constructor.
 */
using System.Collections.Generic;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Android.Bindings.com.google.firebase.analytics;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Init
{
    public class AE_WorldUnlockConfirmation : IConvertableToGAEvent, IFirebaseEvent, IFlurryEvent
    {
        public string eventName
        {
            get { return "world_unlock_confirmation"; }
        }

        public readonly string worldName;
        public readonly Method method;
        public readonly bool successful;
        public readonly int price;

        public AE_WorldUnlockConfirmation(string worldName, Method method, bool successful, int price)
        {
            this.worldName = worldName;
            this.method = method;
            this.successful = successful;
            this.price = price;
        }

        public GAEvent toGA()
        {
            // The action joins the enum name and the outcome with a space, so Coins with
            // successful false gives "Coins failure".
            return new GAEvent(eventName, method + " " + (successful ? "success" : "failure"), worldName);
        }

        public IDictionary<string, OneOf<string, long, double>> firebaseParams()
        {
            return FirebaseEvent.createEmptyParams()
                .addAnd("world_name", worldName.firebaseParam(FirebaseEvent.Trim.Trim64))
                .addAnd("method", method.ToString().firebaseParam(FirebaseEvent.Trim.Trim64))
                .addAnd("successful", successful.ToString().firebaseParam(FirebaseEvent.Trim.Trim64))
                .addAnd("price", FirebaseEvent.param(price));
        }

        public IDictionary<string, string> flurryParams()
        {
            return FlurryEvent.createEmptyParams()
                .addAnd("world_name", worldName)
                .addAnd("method", method.ToString())
                .addAnd("successful", successful.ToString())
                .addAnd("price", price.ToString());
        }

        /// <summary>
        /// The enum is byte-backed and has a single member, so method.ToString() yields "Coins" for
        /// it.
        /// </summary>
        public enum Method : byte
        {
            Coins
        }
    }
}
