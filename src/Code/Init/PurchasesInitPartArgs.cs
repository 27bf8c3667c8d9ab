/*
 * Gathers the dependencies the purchases initialization step uses into one object of readonly
 * fields. The public constructor pulls each value out of MainControllerInitArgs, a GameIAPs
 * instance and a ScreensInitPart, then forwards them to the private constructor. The private
 * constructor stores them and derives two more: the screens binding and the noAds value taken from
 * the settings screen.
 */
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.tlpiab;
using com.beltelor.LORVARELGame.tlpiab.subscriptions;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using System.Collections.Immutable;
using Assets.Code.GameType;
using Assets.Code.Models;
using com.beltelor.LORVARELLib.Components;
using Assets.Code.Screens.Factories;

namespace Assets.Code.Init {
	public class PurchasesInitPartArgs {
		public readonly ModelsInitPart.AllCars cModels;
		public readonly ImmutableArray<WorldModel> wModels;
		public readonly IRxVal<bool> anythingEverPurchased;
		public readonly UnlockedFeatures unlockedFeatures;
		public readonly Future<LORVARELAds> adsF;
		public readonly Assets.Code.Screens.ScreensBinding.Init screens;
		public readonly GameIAPs iaps;
		public readonly Option<ITLPIAB> lorvarelIab;
		public readonly ScreensInitPart screensInitPart;
		public readonly LazyVal<UIClickForwarder> noAds;
		public readonly LORVARELAnalytics analytics;
		public readonly LazyVal<DialogFactory> dialogFactory;
		/// <summary>
		/// Carries no payload; only its completion is meaningful.
		/// </summary>
		public readonly Future<Unit> noAdsDisabled;
		public readonly Option<ISubscriptionHandler> subscriptions;

		private PurchasesInitPartArgs(ModelsInitPart.AllCars cModels,
			ImmutableArray<WorldModel> wModels, IRxVal<bool> anythingEverPurchased,
			UnlockedFeatures unlockedFeatures,
			Future<LORVARELAds> adsF,
			GameIAPs iaps, Option<ITLPIAB> lorvarelIab, ScreensInitPart screensInitPart,
			LORVARELAnalytics analytics, LazyVal<DialogFactory> dialogFactory,
			Future<Unit> noAdsDisabled, Option<ISubscriptionHandler> subscriptions) {
			this.cModels = cModels;
			this.wModels = wModels;
			this.anythingEverPurchased = anythingEverPurchased;
			this.unlockedFeatures = unlockedFeatures;
			this.adsF = adsF;
			// Taken from screensInitPart rather than passed in separately, so it always matches
			// the stored screensInitPart.
			screens = screensInitPart.screens;
			this.iaps = iaps;
			this.lorvarelIab = lorvarelIab;
			this.screensInitPart = screensInitPart;
			// Must stay after the screens assignment above, because it reads screens.settings;
			// project maps the settings to their noAds member.
			noAds = screens.settings.project(a => a.noAds);
			this.analytics = analytics;
			this.dialogFactory = dialogFactory;
			this.noAdsDisabled = noAdsDisabled;
			this.subscriptions = subscriptions;
		}

		/// <summary>
		/// The first five arguments are positional and must keep the private constructor's order.
		/// somethingEverPurchased feeds anythingEverPurchased, and args.ads.future feeds adsF.
		/// </summary>
		public PurchasesInitPartArgs(
			MainControllerInitArgs args,
			GameIAPs gameIAPs, ScreensInitPart screensPart
		) : this(
			args.commonArgs.modelsInitPart.allCars,
			args.commonArgs.modelsInitPart.wModels,
			args.commonArgs.modelsInitPart.somethingEverPurchased,
			args.unlockedFeatures,
			args.ads.future,
			iaps: gameIAPs,
			lorvarelIab: args.iab,
			screensInitPart: screensPart,
			analytics: args.analytics,
			dialogFactory: args.dialogFactory,
			noAdsDisabled: args.noAdsDisabled,
			subscriptions: args.subscriptions
		) {}
	}
}
