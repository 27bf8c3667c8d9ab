/*
 * Declares a screen that keeps the item-unlock screen's behaviour and whose initializer binds it
 * to the NoAds screen id, passing null for the remaining base argument.
 */
using Assets.Code.Init;
using Assets.Code.Screens.Unlock;
using AdvancedInspector;
using com.beltelor.LORVARELLib.Functional;
using Assets.Code.Screens.enums;
using Assets.Code.Screens;

namespace Assets.Code.Screens
{
    public class NoAdsScreen : ItemUnlockScreen
    {
        public class Init : ItemUnlockScreen.Init
        {
            public Init(NoAdsScreen backing) : base(backing, ScreensEnum.NoAds, null) { }
        }
    }
}
