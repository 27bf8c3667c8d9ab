/*
 * Sets up screens for the pony customization variant. The pony screen is the base screen, and its
 * play button leads to world select. After base init, car clicks on the car select screen call
 * selectACar once that screen is ready. Start goes to the pony screen, world select goes to level
 * select, and no car binding is selected.
 */
using System;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Components.MouseCursor;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using Assets.Code.Models;
using Assets.Code.Screens;

using UnityCamera = UnityEngine.Camera;
using PonyScreenInit = Assets.Code.Screens.PonyCustomizeScreen.Init;

namespace Assets.Code.Init {
  public class ScreensInitPartPony : ScreensInitPart {
    public readonly PonyScreenInit ponyScreen;

    public ScreensInitPartPony(
      ScreensInitPartArgs baseArgs,
      PonyScreenInit ponyScreen
    ) : base(baseArgs, F.lazyLift<IScreen>(ponyScreen)) {
      this.ponyScreen = ponyScreen;
      // The subscription is tied to the pony screen's game object, so it lives as long as that
      // object.
      ponyScreen.play.onClick.subscribe(
        ponyScreen.gameObject, _ => sc.goToNextScreen(screens.worldSelect.strict)
      );
    }

    public override void init(
      UnityCamera canvasCamera, ControllerMouseCursor.Init controllerMouseCursor,
      IRxRef<bool> cmcInScreens, DataCollectionAllowedByLaw dataCollectionAllowed,
      Promise<Fn<CurrentScreenInfo>> screenDataP, ITiming timing, IRxVal<bool> subscribedToValsaViaKids
    ) {
      base.init(
        canvasCamera, controllerMouseCursor, cmcInScreens, dataCollectionAllowed,
        screenDataP, timing, subscribedToValsaViaKids
      );
      // This runs when carSelect completes; flatMap reaches carClick through the screen value, and
      // the subscription is held by tracker.
      screens.carSelect.onComplete(screen => 
        screen.flatMap(a => a.carClick).subscribe(tracker, selectACar)
      );
    }

    protected override IUsableScreen onStartClickChangeScreen => ponyScreen;
    protected override IUsableScreen onWorldSelectClickChangeScreen => screens.levelSelect.strict.value;
    /// <summary>
    /// Always None in this variant.
    /// </summary>
    protected override Option<CarsSkinModel> selectedCarBinding => F.none<CarsSkinModel>();
  }
}
