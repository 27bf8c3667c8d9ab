/*
 * Drives the start menu. A serialized MonoBehaviour holds the scene references, and its nested
 * Init wires them up once in its constructor and then reacts to each screen entry. The constructor
 * sets up reactive flags that show the cross-promo button and its sidebar, places the optional
 * logo and social panel, and maps the delayed cross-promo config into game tiles that start
 * hidden. Each onEnter starts config initialization and plays the drop-in animations on the first
 * entry only. It then runs a coroutine that waits for the tiles and the first logo texture, fades
 * the banner in, and pops each tile in as its logo loads. disable stops that coroutine and hides
 * the tiles again, so the next entry replays the sequence.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Ads.GreedyGame;
using Assets.Code.Init;
using Assets.Code.Screens.enums;
using Assets.Code.Screens.Events;
using Assets.Code.Screens.MoreGames;
using Assets.Code.UI;
using AdvancedInspector;
using DG.Tweening;
using JetBrains.Annotations;
using System.Collections.Immutable;
using UnityEngine;
using UnityEngine.UI;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Init;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

using DG.Tweening.Core.Enums;
using DG.Tweening.Core;

using UnityEngine.Serialization;
using com.beltelor.LORVARELLib.Data.typeclasses;

namespace Assets.Code.Screens
{
    public class StartScreen : ScreenBehaviour
    {
        public class Init : DefaultScreen, IStartScreen
        {
            private readonly StartScreen backing;
            /// <summary>
            /// onEnter calls tryInit on this config, and xPromoGames is mapped from its future, so
            /// the tiles depend on it being started.
            /// </summary>
            readonly IDelayedInitSubsystem<TLPXPromoStatefulConfig> tlpXPromoConfig;
            readonly Option<SocialBinding.Init> social;

            /// <summary>
            /// Holds one tile per slot in promoGamePlaces that has a matching uninstalled app. For
            /// example, 4 slots and 6 uninstalled apps give 4 tiles, while 4 slots and 2 apps give
            /// 2.
            /// </summary>
            readonly Future<ImmutableList<GamePlaceBinding.Init>> xPromoGames;

            /// <summary>
            /// Assigned in the constructor when a logo prefab is instantiated; runAnimations drops
            /// this logo in.
            /// </summary>
            readonly Option<LogoUIBinding> logoUIOpt = Option<LogoUIBinding>.None;

            /// <summary>
            /// Holds the banner alpha as authored in the scene. runXPromoAnimation sets the alpha
            /// to zero and later fades it back to this value.
            /// </summary>
            readonly float originalXpromoBackFade;
            /// <summary>
            /// Set through setTLPXPromoVisible.
            /// </summary>
            readonly IRxRef<bool> activeXPromoButton = RxRef.a(false);
            /// <summary>
            /// Set only by runXPromoAnimation. It is reset to false at the start of every run.
            /// </summary>
            readonly IRxRef<bool> activeXPromoSidebar = RxRef.a(false);

            public delegate RectTransform CreateMiniGameButton(RectTransform smallButtonContainer, RectTransform largeButtonContainer);
            readonly Option<RectTransform> miniGamesButtonContainer;
            /// <summary>
            /// Replaced on every onEnter and stopped in disable, which relies on onEnter having
            /// assigned it.
            /// </summary>
            com.beltelor.LORVARELLib.Concurrent.Coroutine xPromoAnimCoroutine;

            public override ImmutableSortedSet<ScreenTag> tags { get; } = ImmutableSortedSet.Create(ScreenTag.ScreenWithPuzzle);


            public Init(
                StartScreen backing, IDelayedInitSubsystem<TLPXPromoStatefulConfig> tlpXPromoConfig, Option<LogoUIBinding> logoUiPrefab,
                Sprite playIcon, LORVARELAnalytics analytics, IObserver<ScreenEvent> eventStream, Option<GreedyGamePromotion.Init> ggPromotion, Option<CreateMiniGameButton> createMiniGamesButtonFn,
                UnlockedFeatures unlockedFeatures
            ) : base(ScreensEnum.Start, null)
            {
                this.backing = backing;
                this.tlpXPromoConfig = tlpXPromoConfig;
                
                // Read before any code touches the banner colour, so every later fade restores the
                // authored alpha.
                originalXpromoBackFade = backing._xpromoBackgroundBanner.color.a;

                // The button shows only when it is requested and external links are unlocked; if
                // either is false, it stays hidden.
                var xPromoButtonStream = activeXPromoButton.map(active => active && unlockedFeatures.showExternalLinks);

                xPromoButtonStream.subscribe(gameObject: backing.gameObject, onNext: enabled => backing.tlpXPromo.gameObject.SetActive(enabled));

                // Combining the two flags with and2 means the banner and tile parent appear only
                // while both the button stream and the sidebar flag are true.
                xPromoButtonStream.zip(activeXPromoSidebar, F.and2).subscribe(
                    gameObject: backing.gameObject, onNext: isEnabled => {
                    backing._xpromoBackgroundBanner.gameObject.SetActive(isEnabled);
                    backing.promoGamePlacesParent.gameObject.SetActive(isEnabled);
                }
                );

                xPromoGames = tlpXPromoConfig.future
                .map(tlpXPromoCfg => {
                    var sharedCfg = tlpXPromoCfg.shared;

                    var toInstantiate = ImmutableList.CreateBuilder<GamePlaceBinding.Init>();
                    // Installed apps are filtered out first, so slot i gets the i-th uninstalled
                    // app, not the i-th configured app.
                    var gridCfg = tlpXPromoCfg.apps.Where(a => !a.isInstalled).ToImmutableArray();
                    // A single badge value is shared by every tile built in this pass.
                    var showInstallBadge = RxVal.cached(false);

                    // Stops at whichever runs out first, the scene slots or the uninstalled apps.
                    for (int i = 0; i < backing.promoGamePlaces.Count && i < gridCfg.Length; i++)
                    {
                        var buttonSettings = gridCfg[i];
                        Transform toInstantiateTransform = backing.promoGamePlaces[i];
                        
                        var gamePlaceBinding = backing.xpromoGamePrefabBinding
                            .clone(parent: toInstantiateTransform);

                        // Each tracking URL gets a request whose result is discarded.
                        foreach (var url in buttonSettings.gridButtonSettings.trackingIconView)
                            new WWW(url).forSideEffects();

                        var gamePlace = LORVARELMoreGamesScreen.InitBase.prepareButton(sharedCfg, buttonSettings, gamePlaceBinding, showInstallBadge);

                        // A tile click carries that app's settings and its logo texture future,
                        // which sets it apart from the bare tlpXPromo click.
                        gamePlace.onClick.subscribe(gameObject: backing.gameObject, onNext: _ =>
                            eventStream.push(new ScreenEventMoreGamesClicked(fromScreen: this, new ScreenEventMoreGamesClicked.XPromoGameData(buttonSettings, gamePlace.gameLogo.textureFtr)))
                        );

                        // Tiles stay hidden until runXPromoAnimation shows them one by one.
                        gamePlace.gameObject.SetActive(false);
                        toInstantiate.Add(gamePlace);
                    }

                    return toInstantiate.ToImmutable();
                });

                backing._startImage.sprite = playIcon;

                // Iterating the combined option runs this body at most once. The single logo
                // chosen is parented without keeping world position, and the play button is moved
                // to that prefab's offset.
                foreach (var prefab in ggPromotion.map(_ => _.logo) | logoUiPrefab)
                {
                    var logo = Object.Instantiate(prefab);
                    logo.transform.SetParent(backing.transform, false);
                    backing._startButtonOffsetTransform.transform.localPosition = prefab.playButtonOffset;
                    logoUIOpt = logo.some();
                }

                // The social panel exists only when external links are unlocked, and the settings
                // button position follows that choice.
                social = unlockedFeatures.showExternalLinks.opt(() => new SocialBinding.Init(backing._socialPrefab, backing.transform, analytics));
                settings.anchoredPosition = social.isNone ? backing.settingsButtonPosWithoutSocial : backing.settingsButtonPosWithSocial;
               

                // Pushes a None game payload, so listeners can tell the main cross-promo button
                // from a specific tile.
                backing.tlpXPromo.onClick.subscribe(gameObject: backing.gameObject, onNext: _ =>
                    eventStream.push(new ScreenEventMoreGamesClicked(fromScreen: this, Option<ScreenEventMoreGamesClicked.XPromoGameData>.None))
                );
                // Gives the factory both containers, small and large, and keeps whichever
                // transform it returns for the entry animation.
                miniGamesButtonContainer = createMiniGamesButtonFn.map(create => create(backing._miniGamesInstantiateTransform, backing._miniGamesInstantiateTransformLarge));
            }

            public override bool backButtonEnabled { get { return false; } }

            public override GameObject gameObject { get { return backing.gameObject; } }
            public UIClickForwarder start { get { return backing._start; } }
            public RectTransform settings { get { return backing._settings; } }
            /// <summary>
            /// Makes sure the drop-in animations and the 1.5 s cross-promo delay apply only on the
            /// first entry.
            /// </summary>
            bool firstEnable = true;

            public override void onEnter()
            {
                base.onEnter();
                // we want to initialize config for XPromo data but we only initialize the data
                // once we activate the menu.
                tlpXPromoConfig.tryInit();
                if (firstEnable) runAnimations();
                // Sleeping for 1.5 seconds after the first enable so that user sees logo with XPromo button.
                // He will then possibly click it and not fire up Ads.
                xPromoAnimCoroutine = new UnityCoroutine(backing, runXPromoAnimation(firstEnable ? 1500.millis() : Duration.zero));
                firstEnable = false;
            }

            public override void disable()
            {
                xPromoAnimCoroutine.stop();
                // Runs only once the tiles future has a value. Before that, there are no tiles to
                // hide.
                foreach (var gamePlaces in xPromoGames.value)
                    gamePlaces.ForEach(gamePlace => gamePlace.gameObject.SetActive(false));
                base.disable();
            }

            /// <summary>
            /// Only the button flag changes here. The sidebar follows through the combined stream.
            /// </summary>
            public void setTLPXPromoVisible(bool visible)
            {
                // note: we don't want to change background visibility because it will be disabled anyway when button is off
                activeXPromoButton.value = visible;
            }

            /// <summary>
            /// The logo starts after 0.2 s, while the play image and mini-games button start after
            /// 0.5 s.
            /// </summary>
            void runAnimations()
            {
                foreach (var logo in logoUIOpt)
                    runAnimation(logo.transform, 0.2f);
                runAnimation(backing._startImage.transform, 0.5f);

                foreach (RectTransform miniGamesButton in miniGamesButtonContainer)
                    runAnimation(miniGamesButton, 0.5f);
            }

            System.Collections.IEnumerator runXPromoAnimation(Duration delay)
            {
                activeXPromoSidebar.value = false;

                // Taken before any waiting, so time spent loading counts toward the requested
                // delay.
                var startTime = Time.time;

                yield return xPromoGames.coroutineWait();

                var xPromoGamesList = xPromoGames.value.get;
                var gameLogos = xPromoGamesList.Select(gamePlace => gamePlace.gameLogo).ToImmutableList();
                // Exits if the button is hidden or no tiles were built, leaving the sidebar flag
                // false and so keeping the banner off.
                if (!backing.tlpXPromo.gameObject.activeSelf || !gameLogos.nonEmpty()) yield break;

                // hide it in the TLPXPromo button animation
                backing._xpromoBackgroundBanner.color = backing._xpromoBackgroundBanner.color.withAlpha(a: 0f);

                activeXPromoSidebar.value = true;

                var imageFtr = Future.firstOf(gameLogos.Select(gameLogo => gameLogo.textureFtr)); // first image, as soon as it arrives we can start the animation

                yield return imageFtr.coroutineWait();

                // Pads the wait up to the requested delay. With a 1.5 s delay and 0.4 s of
                // loading, it waits 1.1 s; if loading took 2 s, max clamps the wait to zero.
                var elapsed = (Time.time - startTime).seconds();
                var waitTime = (delay - elapsed).max(Duration.zero, Duration.comparable);
                yield return new WaitForSeconds(waitTime.seconds);

                // Fades the banner from zero back to its authored alpha over 0.5 s, and the loop
                // below waits for the fade to finish.
                var tween = backing._xpromoBackgroundBanner.DOFade(originalXpromoBackFade, 0.5f);
                tween.Play();
                yield return tween.WaitForCompletion();

                // We should start the game tiles animation when the game logo images are already loaded
                foreach (var xPromoGame in xPromoGamesList)
                {
                    // Each tile appears when its own logo texture completes, so the tiles can pop
                    // in at different times.
                    xPromoGame.gameLogo.textureFtr.onComplete(__ => {
                        xPromoGame.gameObject.SetActive(true);
                        scaleAnimationSequence(xPromoGame.transform).Play();
                    });
                }
            }

            /// <summary>
            /// Squashes the tile to zero height, then stretches it to 0.8 x 1.1 over 0.15 s, widens
            /// it to 1.1 x 1.1 over 0.3 s, and settles it at 1 x 1 over 0.15 s, 0.6 s in total.
            /// </summary>
            static Sequence scaleAnimationSequence(Transform transformToAnimate)
            {
                transformToAnimate.localScale = new Vector3(0.8f, 0f, 1);

                var phase1 = transformToAnimate.DOScale(new Vector3(0.8f, 1.1f, 1f), 0.15f);
                var phase2 = transformToAnimate.DOScale(new Vector3(1.1f, 1.1f, 1f), 0.3f);
                var phase3 = transformToAnimate.DOScale(new Vector3(1f, 1f, 1f), 0.15f);

                return DOTween.Sequence().Append(phase1).Append(phase2).Append(phase3);
            }

            /// <summary>
            /// From() makes the tween start at local y -1000 and bounce back to the current
            /// position over 1 s, after the given delay.
            /// </summary>
            static void runAnimation(Transform t, float delay) => 
                t.DOLocalMoveY(-1000f, 1).From().SetDelay(delay).SetEase(Ease.OutBounce);

            /// <summary>
            /// Passes the back press to the social panel; without one, this returns false.
            /// </summary>
            public override bool handleBack()
            {
                return social.exists(a => a.handleBack());
            }
        }

        /// <summary>
        /// Chosen in the constructor depending on whether the social panel was created.
        /// </summary>
        [SerializeField]
        Vector2 settingsButtonPosWithSocial;
        [SerializeField]
        Vector2 settingsButtonPosWithoutSocial;
        [NotNull, FormerlySerializedAs("start"), SerializeField]
        UIClickForwarder _start;
        [SerializeField, NotNull, FormerlySerializedAs("startImage")]
        private Image _startImage;

        [NotNull, SerializeField, Help(HelpType.Info, "This transforms position will be set to position set in LogoUIBinding")]
        private RectTransform _startButtonOffsetTransform;
        [NotNull, SerializeField]
        UIClickForwarder tlpXPromo;
        [NotNull, SerializeField]
        RectTransform _settings;
        [NotNull, SerializeField]
        private RectTransform promoGamePlacesParent;

        [NotNull, SerializeField, Help(HelpType.Info, "Where the mini games button will be instantiated if mini games are available.")]
        private RectTransform _miniGamesInstantiateTransform;
        [NotNull, SerializeField, Help(HelpType.Info, "Where the mini games button will be instantiated if mini games are available.")]
        private RectTransform _miniGamesInstantiateTransformLarge;

        [NotNull, SerializeField]
        SocialBinding _socialPrefab;
        /// <summary>
        /// Slots that receive cloned tiles; their count caps how many cross-promo games are shown.
        /// </summary>
        [NotNull, SerializeField]
        List<Transform> promoGamePlaces;
        [NotNull, SerializeField]
        GamePlaceBinding xpromoGamePrefabBinding;
        [NotNull, SerializeField]
        Image _xpromoBackgroundBanner;

        StartScreen() { }

        /// <summary>
        /// Opens the link first and then reports the click to analytics.
        /// </summary>
        public static void openUrl(string url, LORVARELAnalytics analytics)
        {
            Application.OpenURL(url);
            analytics.report(new AE_LinkClicked(url));
        }        
    }
}
