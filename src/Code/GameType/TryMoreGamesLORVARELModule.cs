/*
 * Bundles the prefabs for a more-games screen and a finished-all-levels screen. Init prepares each
 * screen lazily from a clone of its prefab. Neither screen is built when Init is constructed; each
 * is created on the first read of its lazy value, which F.loggedLazy receives with the screen's
 * type name. screens exposes both lazies as IScreen, finished-all-levels first. isReady is true
 * when tryInit on the cross-promo config subsystem returns a value.
 */
using System;
using System.Collections.Immutable;
using AdvancedInspector;
using Assets.Code.Screens;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.MoreGames;
using Assets.modules.module_sounds;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.macros;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.GameType {
  [CreateAssetMenu(menuName = "Build/More Games Module"), AdvancedInspector(true)]
  public class TryMoreGamesLORVARELModule : ScriptableObject {
    [SerializeField] private LORVARELMoreGamesScreen moreGamesScreen;
    [SerializeField] private FinishedAllLevelsScreen finishedAllLevelsScreen;
    
    public class Init {
      private readonly IDelayedInitSubsystem<TLPXPromoStatefulConfig> lorvarelXPromoConfig;
      
      public readonly LazyVal<FinishedAllLevelsScreen.Init> finishedAllLevels;
      public readonly LazyVal<LORVARELMoreGamesScreen.InitBase> moreGamesScreen;
      public readonly ImmutableList<LazyVal<IScreen>> screens;

      public bool isReady => lorvarelXPromoConfig.tryInit().isSome;

      public Init(
        TryMoreGamesLORVARELModule prefab, LORVARELAnalytics analytics, 
        IDelayedInitSubsystem<TLPXPromoStatefulConfig> xpromoConfig, IObserver<ScreenEvent> eventStream, Camera canvasCamera,
        IRxVal<ScreenPosition> mouse, Option<SoundInfo> finishedAllLevelsSound, IRxVal<bool> subscribedToValsaViaKids
      ) {
        lorvarelXPromoConfig = xpromoConfig;
      
        finishedAllLevels = F.loggedLazy(
          nameof(FinishedAllLevelsScreen),
          () => new FinishedAllLevelsScreen.Init(
            prefab.finishedAllLevelsScreen.clone(), eventStream, finishedAllLevelsSound
          )
        );
      
        // The same xpromoConfig subsystem that isReady checks is handed to the more-games screen,
        // so both depend on one config source.
        moreGamesScreen = F.loggedLazy(nameof(LORVARELMoreGamesScreen), () => new LORVARELMoreGamesScreen.InitBase(
          prefab.moreGamesScreen.clone(), analytics, xpromoConfig, eventStream, canvasCamera, mouse, subscribedToValsaViaKids
        ));

        // The list holds the lazy wrappers themselves, so the order here fixes the screen order
        // for whoever consumes screens.
        screens = ImmutableList.Create(finishedAllLevels.upcast<IScreen>(), moreGamesScreen.upcast<IScreen>());
      }
    }
  }
}
