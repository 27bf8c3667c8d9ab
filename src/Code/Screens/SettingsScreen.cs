/*
 * Wires the settings screen's buttons to analytics, billing and screen events. Init hides the
 * restore-purchases button, then asks billing asynchronously whether in-app purchases are
 * supported; only on iOS with an IAB present can that yield support, which subscribes and shows
 * the button. Close and about clicks push events onto the supplied observer.
 */
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELLib.Components;
using Assets.Code.Init;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.enums;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens
{
    public class SettingsScreen : ScreenBehaviour
    {
        [SerializeField, NotNull] UIClickForwarder restorePurchases;
        [SerializeField, NotNull] UIClickForwarder close;
        [SerializeField, NotNull] UIClickForwarder noAds;
        [SerializeField, NotNull] UIClickForwarder about;

        SettingsScreen() { }

        /// <summary>
        /// Outside code reaches the close and noAds forwarders only through these properties; noAds
        /// gets no handler here.
        /// </summary>
        public class Init : DefaultScreen
        {
            private readonly SettingsScreen backing;

            public UIClickForwarder close => backing.close;
            public UIClickForwarder noAds => backing.noAds;

            public Init(
                SettingsScreen backing, Option<ITLPIAB> iabOpt, LORVARELAnalytics analytics,
                IObserver<ScreenEvent> eventStream
            ) : base(ScreensEnum.Settings)
            {
                this.backing = backing;

                // Hidden up front so it can't be clicked before the billing check answers; if that
                // future never completes it stays hidden.
                backing.restorePurchases.gameObject.SetActive(false);

                // Off iOS or without IAB the filter gives None, so the fallback is an already
                // completed future holding none, and the callback still runs to keep the button
                // hidden.
                iabOpt.filter(AppUtils.targetPlatform == AppTargetPlatform.iOS)
                    .map(a => a.billingSupported)
                    .getOrElse(Future.successful(F.none<ITLPSupportedIAB>()))
                    .onComplete(supportedOpt => {
                        foreach (var supportedIab in supportedOpt)
                            backing.restorePurchases.onClick.subscribe(backing.gameObject, _ => {
                                analytics.report(new AE_UIButtonClick("Restore purchases"));
                                supportedIab.restorePurchases();
                            });

                        // isSome is true only when billing reported support, matching whether the
                        // click handler above was attached.
                        backing.restorePurchases.gameObject.SetActive(supportedOpt.isSome);
                    });
                backing.close.onClick.subscribe(backing.gameObject,
                    _ => eventStream.push(ScreenEventBackClicked.default_)
                );

                backing.about.onClick.subscribe(backing.gameObject,
                    _ => eventStream.push(ScreenEventAboutButtonClick.instance)
                );
            }

            public override GameObject gameObject => backing.gameObject;
        }
    }
}
