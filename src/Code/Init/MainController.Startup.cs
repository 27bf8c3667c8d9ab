/*
 * Starts the main scene as a coroutine that builds the ads part, then the screens part from a
 * reactive selected world, then the purchases part, and waits one frame before wiring
 * subscriptions. Screen changes are mapped to a play flag that switches gyro effects and the
 * background look. Each selected world sets the menu background (a tinted sprite, or a prefab
 * whose binding may render a one-time snapshot), the menu ground material and the music. Opening
 * the start screen comes last, after every subscription is in place.
 */
using System;
using System.Collections;
using System.Collections.Immutable;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Configuration;
using Assets.Code.GameType;
using Assets.Code.Models;
using Assets.Code.Screens.Bindings;
using Assets.Code.Screens.enums;
using Assets.modules.code_events.Events;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.GyroInput;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using Object = UnityEngine.Object;
using static com.beltelor.LORVARELLib.Functional.F;

// ReSharper disable PossibleNullReferenceException
namespace Assets.Code.Init {
  /// <summary>
  /// Shared startup for game variants, which supply only the factories for their ads, screens and
  /// purchases parts.
  /// </summary>
  public class MainController<AdsPart, ScreensPart, PurchasesPart> : MainController
  where AdsPart : AdsInitPart where ScreensPart : ScreensInitPart where PurchasesPart : PurchasesInitPart {
    /// <summary>
    /// The screens part gets the shared selected-world ref, so it can change the world that the
    /// subscriptions below react to.
    /// </summary>
    protected delegate ScreensPart CreateScreensPart(IRxRef<WorldModel> selectedWorld, AdsPart ads);

    protected delegate PurchasesPart CreatePurchasesPart(ScreensPart screensPart);

    protected static IEnumerator init(
      MainControllerCommonArgs args,
      Fn<AdsPart> createAdsPart,
      CreateScreensPart createScreensPart,
      CreatePurchasesPart createPurchasesPart
    ) {
      var scope = new FrameTimingScope(Color.red);
      var ads = createAdsPart();
      scope.Dispose();

      // Seeded with the world from the models part; the subscriptions below fire for this first
      // value and for every later change.
      var selectedWorldRx = new RxRef<WorldModel>(args.modelsInitPart.wModels[0]);

      scope = new FrameTimingScope(Color.blue);
      var screensPart = createScreensPart(selectedWorldRx, ads);
      screensPart.init(
        args.canvasCamera, args.controllerMouseCursor, args.cmcInScreens, args.dataCollectionAllowedByLaw,
        args.screenDataP, args.timing, args.subscriptionActive
      );
      scope.Dispose();
      ads.init();

      var purchasesPart = createPurchasesPart(screensPart);
      purchasesPart.init();
      // Defers the subscriptions and the first screen to the next frame.
      yield return null;

      var isPlayScreenRx = screensPart.sc.active.map(
        _ => _.screenType == ScreensEnum.Play
      );
      // On the play screen the gyro offset is off and gyro input is stopped; leaving play enables
      // the offset again, but gyro input is not re-enabled here.
      isPlayScreenRx.subscribe(args.tracker, play => {
        GyroOffset.instance.enabled = !play;
        if (play) Input.gyro.enabled = false;
      });

      var gyroBackground = args.background.transform;
      // Outside play the background is scaled 1.3 in x and y, with z left at 1.
      void updateBackgroundScale(bool isPlayScreen) {
        gyroBackground.localScale = 
          isPlayScreen ? Vector3.one : new Vector3(1.3f, 1.3f, 1);
      }
      // Holds everything owned by the current world's background, and is disposed on each world
      // change.
      var bgTracker = new DisposableTracker();
      selectedWorldRx.subscribe(args.tracker, w => {
        // Cleared first so a prefab world never keeps the previous world's sprite.
        args.background.sprite = null;
        bgTracker.Dispose();
        w.binding.backgroundEither.value.voidFold(
          sprite => {
            args.background.sprite = sprite;
            isPlayScreenRx.subscribe(bgTracker, play => {
              args.background.color = play ? Color.white : w.binding.backgroundImageColorInMenu;
              updateBackgroundScale(play);
            });
          },
          go => {
            // The prefab instance sits beside the background image, keeps its local transform, and
            // is destroyed when the tracker is disposed.
            var bgInst = Object.Instantiate(go);
            bgInst.transform.SetParent(args.background.transform.parent, false);
            bgTracker.track(new Subscription(() => Object.Destroy(bgInst)));
            // Starts empty; each screen change disposes the previous snapshot before deciding
            // again.
            var staticBgDisp = emptyDisposable;
            isPlayScreenRx.subscribe(bgTracker, play => {
              staticBgDisp.Dispose();
              // Runs at most once, and is skipped when the instance has no BackgroundBinding, in
              // which case the scale is not updated either.
              foreach (var bgBinding in opt(bgInst.GetComponentInChildren<BackgroundBinding>())) {
                if (play) {
                  bgBinding.onPlayScreen.invoke();
                }
                else {
                  bgBinding.outOfPlayScreen.invoke();
                  // A snapshot is made only when a static background is set and both texture
                  // formats are supported.
                  if (bgBinding.staticBackground.value.isSome
                    && Texture2DExts.isSupported(TextureFormat.RGB24)
                    && Texture2DExts.isSupported(RenderTextureFormat.ARGB32)
                  ) {
                    var staticBgRoot = bgBinding.staticBackground.value.__unsafeGetValue;
                    gyroBackground.localScale = Vector3.one;
                    staticBgRoot.SetActive(true);
                    // The camera culls to the background layer alone, renders, then gets its old
                    // mask back, so the snapshot holds only the static root.
                    var layer = unity_setting_handles.Layers.Background;
                    var camera = args.mainCamera;
                    staticBgRoot.setLayerRecursively((int) layer);
                    foreach (var pathTerrain in staticBgRoot.GetComponentsInChildren<Ferr2DT_PathTerrain>()) {
                      pathTerrain.init();
                    }
                    var currentCullingMask = camera.cullingMask;
                    camera.cullingMask = layer.mask;
                    var texture = camera.textureFromCamera(
                      Screen.width, Screen.height, 16,
                      RenderTextureFormat.ARGB32, TextureFormat.RGB24, false
                    );
                    // The live root is hidden again, so only the rendered sprite stays visible.
                    staticBgRoot.SetActive(false);
                    camera.cullingMask = currentCullingMask;
                    var sprite = texture.toSprite(texture.height / 20f);
                    sprite.name = "Static background (generated)";
                    args.background.sprite = sprite;
                    // Destroys the generated sprite and texture and clears the image; tracked too,
                    // so a world change frees them as well.
                    staticBgDisp = new Subscription(() => {
                      Object.Destroy(sprite);
                      Object.Destroy(texture);
                      args.background.sprite = null;
                    });
                    bgTracker.track(staticBgDisp);
                  }
                }
                updateBackgroundScale(play);
              }
            });
          }
        );
      });
      // Applies the world's menu ground, mixer group and music, and falls back to the game's
      // default clip.
      selectedWorldRx.subscribe(args.tracker, w => {
        args.menuTerrain.TerrainMaterial = w.binding.menuGroundTerrain;
        args.backgroundAudio.outputAudioMixerGroup =
          w.binding.backgroundAudioGroup.getOrNull();
        var clip =
          args.backgroundAudio.clip;
        var newClip =
          w.binding.backgroundMusic.value.getOrElse(args.gameData.backgroundAudio);
        // Music restarts only when the clip changes, so two worlds with the same track keep
        // playing.
        if (clip != newClip) {
          args.backgroundAudio.clip = newClip;
          if (Settings.musicEnabled.value) args.backgroundAudio.Play();
        }
        args.backgroundAudio.volume = args.gameData.backgroundAudioVolume;
      });
      // Toggling the music setting starts or stops the current clip.
      Settings.musicEnabled.subscribe(args.tracker, on => {
        if (on) args.backgroundAudio.Play(); else args.backgroundAudio.Stop();
      });

      screensPart.initSubscriptions(args.subscriptionActive, purchasesPart.contactingServer);
      // Opening the start screen comes last, so screen changes find every subscription in place.
      screensPart.sc.goToNextScreen(screensPart.screens.start);
      args.onInitializationFinishedP.complete(() => {});
    }
  }

  public class MainControllerAdvanced : MainController<AdsInitPart, ScreensInitPartAdvanced, PurchasesInitPart> {
    public static IEnumerator init(
      MainControllerInitArgs args, AdvancedMotoGameConfig gameConfig, DataForGameTypeAdvanced gameData
    ) {
      // Built once and captured by the screens factory.
      var gameModel = new AdvancedGameModel(gameConfig.advancedSettings, args.somethingEverPurchased);
      return init(
        args.commonArgs,
        () => new AdsInitPart(
          new AdsInitPartArgs(
            args.offerwall, args.ads, args.analytics, args.gameConfigCommon,
            default(Option<GreedyGamePromotion.Init>)
          ),
          ImmutableHashSet<ScreensEnum>.Empty
        ),
        (selectedWorld, adsPart) => new ScreensInitPartAdvanced(new ScreensInitPartArgs(
          args, gameData, selectedWorld, adsPart, gameConfig, None._, false, false,
          args.commonArgs.mainCamera, args.commonArgs.modelsInitPart.allCars
        ), gameData, gameModel),
        screensPart => new PurchasesInitPart(new PurchasesInitPartArgs(
          args, gameData.gameIAPs, screensPart
        ))
      );
    }
  }
}
