/*
 * The car select screen of the advanced game: a button for each playable car of the world in the
 * carousel; tapping one pushes it to the screen's car-click stream, which opens level select.
 */
using System.Linq;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Models;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using Code.Screens.Forwarded;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Code.Screens.Forwarded {
  public class CarSelectScreenAdvanced : CarSelectScreenBase {
#pragma warning disable 649
    [SerializeField, NotNull] CarButton buttonPrefab;
#pragma warning restore 649

    public override CarSelectScreenBase.Init createScreen(
      WorldModel world, IGameSpecificConfig config, Future<LORVARELAds> adsF, LORVARELAnalytics analytics,
      Option<CarUnlocksController> carUnlocksControllerOpt, Camera canvasCamera, IRxVal<ScreenPosition> mouse,
      Option<GreedyGamePromotion.Init> ggPromotion, IRxVal<bool> inAppPurchasesEnabled,
      CarMaterialFactory carMaterialFactory
    ) => new Init(this, world, canvasCamera, mouse, carMaterialFactory);

    class Init : CarSelectScreenBase.Init {
      readonly CarSelectScreenAdvanced backing;

      public Init(
        CarSelectScreenAdvanced backing, WorldModel world, Camera canvasCamera, IRxVal<ScreenPosition> mouse,
        CarMaterialFactory carMaterialFactory
      ) : base(backing, canvasCamera, mouse) {
        this.backing = backing;
        // A car is playable when it is unlocked or among the world's first unlockedCarCount cars.
        foreach (var car in world.carsSkinModels.a.Where((model, idx) => model.isUnlocked.value || idx < world.binding.unlockedCarCount)) {
          var button = Object.Instantiate(backing.buttonPrefab, carousel.transform, false);
          button.setCarWithCurrentParts(car, carMaterialFactory);
          button.gameObject.uiClick().subscribe(tracker, _ => _carClick.push(car));
        }
      }

      public override GameObject gameObject => backing.gameObject;
    }
  }
}
