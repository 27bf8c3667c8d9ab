/*
 * Decides per store whether the unlock-car option is used: AmazonStore returns false, and every
 * other store returns true.
 */
using static com.beltelor.LORVARELGame.Purchases.IAP;
using UnityEngine;

namespace Assets.Code
{
    public static class IAPOptions
    {
        public static bool useUnlockCar(StoreKind store)
        {
            switch (store)
            {
                case StoreKind.AmazonStore:
                    return false;
            }
            return true;
        }
    }
}
