/*
 * Builds the start-up sequence for the pony game by passing three factories to the shared init.
 * The ads part gets no promotion and an empty screen set. The screens part gets no game-specific
 * config, no car unlocks and a pony customize screen. The purchases part is built from the screens
 * part. Unlike the FKRs variant, it sets up no notifications, coin view or lottery button.
 */
using System.Collections;
using System.Collections.Immutable;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Init.LocalNotification;
using Assets.Code.Screens;
using Assets.Code.Screens.enums;
using Code.Screens.Forwarded;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;

namespace Assets.Code.Init {
  public class MainControllerPony : MainController<AdsInitPart, ScreensInitPartPony, PurchasesInitPartPony> {
    public static IEnumerator init(
      MainControllerInitArgs args, DataForGameTypePony gameData
    ) =>
      init(
        args.commonArgs,
        () => new AdsInitPart(
          new AdsInitPartArgs(
            args.offerwall, args.ads, args.analytics,
            args.gameConfigCommon,
            Option<GreedyGamePromotion.Init>.None
          ),
          ImmutableHashSet<ScreensEnum>.Empty
        ),
        (selectedWorld, adsPart) => {
          // No car-unlock controller is passed, and the second flag is false where the FKRs
          // variant passes true.
          var screensPartArgs = new ScreensInitPartArgs(
            args, gameData, selectedWorld, adsPart, NoGameSpecificConfig.instance,
            Option<CarUnlocksController>.None, true, false,
            args.commonArgs.mainCamera,
            args.commonArgs.modelsInitPart.allCars
          );
          // The prefab is cloned without a parent, unlike the FKRs clones, which are placed under
          // a given transform.
          var ponyScreenInit = new PonyCustomizeScreen.Init(
            gameData.ponyScreenPrefab.clone(),
            args.unlockedFeatures.unlockedAllWorlds, args.ads.future, args.iab, args.analytics
          );

          return new ScreensInitPartPony(screensPartArgs, ponyScreenInit);
        },
        screensPart => new PurchasesInitPartPony(
          new PurchasesInitPartArgs(args, gameData.gameIAPs, screensPart),
          screensPart
        )
      );
  }
}
