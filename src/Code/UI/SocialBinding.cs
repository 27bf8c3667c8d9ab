/*
 * Builds the social panel from a prefab and drives it through one open flag. Init clones the
 * prefab under a parent and wires the toggle, the shade and three link buttons. Each toggle flips
 * the flag, fades the shade, swaps the arrow and heart icons and plays scale tweens taken from
 * serialized AnimParams. The owner should send back presses to handleBack and call Dispose to
 * unsubscribe and destroy the clone.
 */
using System;
using System.Linq;
using DG.Tweening;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELGame.Analytics;
using Assets.Code.Screens;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Code.UI
{
    public class SocialBinding : MonoBehaviour
    {
        [SerializeField] private UIClickForwarder toggleButton;
        [SerializeField] private UIClickForwarder shade;
        [SerializeField] private UIClickForwarder youtube;
        [SerializeField] private UIClickForwarder facebook;
        [SerializeField] private UIClickForwarder twitter;
        /// <summary>
        /// The back arrow and the heart share the toggle button: the arrow shows while the panel is
        /// open, the heart while it is closed.
        /// </summary>
        [SerializeField] private GameObject backArrow;
        [SerializeField] private GameObject heart;
        [SerializeField] private GameObject container;

        [SerializeField] private AnimParams toggleButtonAnims;
        [SerializeField] private AnimParams toggleButtonImageAnims;
        [SerializeField] private Animations[] socialAnims;

        [SerializeField] private Image shadeImage;
        /// <summary>
        /// Shade colour when open, by default black at 70 percent opacity; closed is fully
        /// transparent.
        /// </summary>
        [SerializeField] private Color shadeChangeToColor = new Color(0, 0, 0, 0.7f);
        [SerializeField] private float shadeFadeTime = 0.3f;

        private const string YOUTUBE = "https://www.youtube.com/channel/EXAMPLE_CHANNEL_ID";
        private const string FACEBOOK = "https://www.facebook.com/ExampleStudio";
        private const string TWITTER = "https://www.twitter.com/ExampleStudio";
        
        public class Init : IDisposable
        {
            private readonly SocialBinding b;
            private bool socialOpened { get; set; }

            private readonly DisposableTracker subs = new DisposableTracker();

            public Init(SocialBinding prefab, Transform parent, LORVARELAnalytics analytics)
            {
                b = prefab.clone(); // Must be instantiated because of animations
                b.transform.SetParent(parent, false);
                // The shade starts transparent, so the first open fades in from nothing.
                b.shadeImage.color = Color.clear;
                // Tapping the shade closes an open panel; while closed it does nothing.
                b.shade.onClick.subscribe(subs, _ =>
                {
                    if(socialOpened) changeState();
                });
                b.toggleButton.onClick.subscribe(subs, _ => changeState());
                // Each click becomes its own URL, and the three streams are joined so that one
                // subscription opens whichever link was tapped.
                b.youtube.onClick.map(_ => YOUTUBE)
                    .join(b.facebook.onClick.map(_ => FACEBOOK))
                    .join(b.twitter.onClick.map(_ => TWITTER))
                    .subscribe(subs, url => StartScreen.openUrl(url, analytics));
            }

            private void changeState()
            {
                // The flag flips first, so every step below reads the new state.
                socialOpened = !socialOpened;

                // Stops a fade still running on the shade, so the OnComplete of an interrupted
                // close can't hide the shade after a quick reopen.
                DOTween.Kill(b.shadeImage);
                if (socialOpened)
                {
                    b.shadeImage.DOColor(b.shadeChangeToColor, b.shadeFadeTime)
                        .OnStart(() => b.shade.gameObject.SetActive(true));
                }
                else
                {
                    b.shadeImage.DOColor(Color.clear, b.shadeFadeTime)
                        .OnComplete(() => b.shade.gameObject.SetActive(false));
                }

                b.backArrow.SetActive(socialOpened);
                b.heart.SetActive(!socialOpened);
                scale((socialOpened ? b.backArrow : b.heart).transform, b.toggleButtonImageAnims);

                // Opening plays the toggle button's scale first and only then shows the links.
                // Closing hides them at once.
                if (socialOpened)
                    scale(b.toggleButton.transform, b.toggleButtonAnims)
                        .OnComplete(() =>
                        {
                            // Reads the flag at completion time rather than true, so closing
                            // during the toggle animation keeps the container hidden.
                            b.container.SetActive(socialOpened);
                            foreach (var animation in b.socialAnims)
                            {
                                scale(animation.transform, animation.animParams);
                            }
                        });
                else b.container.SetActive(socialOpened);
            }

            /// <summary>
            /// Returns true when the back press was used to close the panel, and false when the
            /// panel was already closed.
            /// </summary>
            public bool handleBack()
            {
                if (!socialOpened) return false;
                changeState();
                return true;
            }

            public void Dispose()
            {
                subs.Dispose();
                Destroy(b.gameObject);
            }

            /// <summary>
            /// Resets the scale to its start value so that repeated runs always begin at the same
            /// size, then turns each step into a DOScale tween.
            /// </summary>
            private static Sequence scale(Transform transform, AnimParams animParams)
            {
                transform.localScale = animParams.initialValue;
                return animParams.tweens
                    .Select(t => transform.DOScale(t.endValue, t.duration)).sequence();
            }
        }

        [Serializable]
        public struct AnimParams
        {
            /// <summary>
            /// Scale applied before the tweens run.
            /// </summary>
            public Vector3 initialValue;
            public TweenTo[] tweens;
        }

        [Serializable]
        public struct Animations
        {
            /// <summary>
            /// Object whose scale is animated.
            /// </summary>
            public Transform transform;

            public AnimParams animParams;
        }

        [Serializable]
        public struct TweenTo
        {
            public Vector3 endValue;
            /// <summary>
            /// Duration of this scale step, in seconds.
            /// </summary>
            public float duration;
        }
    }
}
