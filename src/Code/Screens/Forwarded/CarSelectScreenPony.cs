/*
 * Supplies the car select screen for this game variant. createScreen ignores the world, config,
 * ads, analytics, unlock controller, promotion, purchase and material inputs. It returns an Init
 * that receives only this component, the canvas camera and the mouse position stream.
 */
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Cars.Customizable;
using Assets.Code.Configuration;
using Assets.Code.Models;
using Assets.Code.Screens.Forwarded;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Code.Screens.Forwarded {
    public class CarSelectScreenPony : CarSelectScreenBase {
        /// <summary>
        /// Keeps the backing component so that the gameObject override returns the object this
        /// screen component sits on.
        /// </summary>
        private class Init : CarSelectScreenBase.Init {
            private readonly CarSelectScreenPony backing;

            public Init(
                CarSelectScreenPony backing, Camera canvasCamera, IRxVal<ScreenPosition> mouse
            ) : base(backing, canvasCamera, mouse) {
                this.backing = backing;
            }

            public override GameObject gameObject =>
                backing.gameObject;
        }

        /// <summary>
        /// Each call builds a new Init around the same component.
        /// </summary>
        public override CarSelectScreenBase.Init createScreen(
            WorldModel world, IGameSpecificConfig config, Future<LORVARELAds> adsF, LORVARELAnalytics analytics,
            Option<CarUnlocksController> carUnlocksControllerOpt, Camera canvasCamera, IRxVal<ScreenPosition> mouse,
            Option<GreedyGamePromotion.Init> ggPromotion, IRxVal<bool> inAppPurchasesEnabled,
            CarMaterialFactory carMaterialFactory
        ) => new Init(this, canvasCamera, mouse);
    }
}
