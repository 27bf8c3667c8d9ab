/*
 * Fills a popup that describes one cross-promoted game and wires up its actions. Init gets the
 * popup component, the game's settings with an installed flag, and a future icon texture. It sets
 * the texts and the icon, shows either the open button or the download button, and loads promo
 * images into thumbnail slots. Clicking a thumbnail shows its full image in the main slot. A
 * DisposableTracker holds the subscriptions and promo images, and Dispose releases them and hides
 * the popup.
 */
using System;
using System.Collections.Generic;
using com.beltelor.LORVARELGame.Analytics;
using com.beltelor.LORVARELGame.Configuration;
using com.beltelor.LORVARELGame.Data;
using com.beltelor.LORVARELLib.Components;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.dispose;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Platform;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.validations;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Serialization;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using static com.beltelor.LORVARELLib.Data.typeclasses.Str;
using static com.beltelor.LORVARELLib.Logger.Log;

namespace Assets.Code.Screens.MoreGames {
  public class SelectedGamePopup : MonoBehaviour {
    [SerializeField] [NotNull] private ImageFromWWW selectedImageFromWww;
    [SerializeField] [NotNull] private ImageFromWWW icon;
    /// <summary>
    /// Thumbnail slots, one per promo image; their count caps how many promo images are shown.
    /// </summary>
    [SerializeField] [NotNull] [NonEmpty] private List<ImageFromWWW> extraImages;
    [SerializeField] [NotNull] private UIClickForwarder downloadButton;
    [SerializeField] [NotNull] private UIClickForwarder openButton;
    /// <summary>
    /// FormerlySerializedAs keeps button references that were saved under the old field name.
    /// </summary>
    [SerializeField] [NotNull] [FormerlySerializedAs("closeButton")] private UIClickForwarder _closeButton;
    
    [SerializeField] [NotNull] private Text gameName;
    [SerializeField] [NotNull] private Text tagLine;
    [SerializeField] [NotNull] private Text description;

    /// <summary>
    /// Exposes only the click stream, so callers decide what closing means.
    /// </summary>
    public IObservable<Unit> closeButton => _closeButton.onClick;
    
    public class Init : IDisposable {
      public readonly LORVARELMoreGamesScreen.BackButtonBehavior backBehavior;
      readonly SelectedGamePopup backing;
      readonly DisposableTracker dt = new DisposableTracker();

      public Init(
        SelectedGamePopup backing,
        XPromoGridButtonStatefulSettings statefulButtonSetting, Future<Texture2D> iconTexture,
        LORVARELMoreGamesScreen.BackButtonBehavior backBehavior, LORVARELAnalytics analytics
      ) {
        this.backing = backing;
        this.backBehavior = backBehavior;
        var buttonSetting = statefulButtonSetting.gridButtonSettings;
        var isInstalled = statefulButtonSetting.isInstalled;
        var packageManager = PlatformPackageManager.packageManager;

        // Exactly one of the open and download buttons is visible, chosen by the installed flag
        // read at construction.
        this.backing.openButton.gameObject.SetActive(isInstalled);
        this.backing.downloadButton.gameObject.SetActive(!isInstalled);
        // One handler serves both buttons and branches on the captured isInstalled value rather
        // than on which button was clicked.
        backing.downloadButton.onClick.join(backing.openButton.onClick).subscribe(dt, _ => {
          var referrerQueryStringPart = GooglePlayTracking.queryStringPart(GeneratedBuildInfo.productShortName, "xpromo_window");
          var bundleId = buttonSetting.bundleIdentifier;
          if (isInstalled) {
            var errorOption = packageManager.openApp(bundleId);
            // openApp returns an optional error, and any error is only logged.
            foreach (var error in errorOption) d.error($"{nameof(SelectedGamePopup)}.{nameof(Init)}|{error}");
          }
          else
            Application.OpenURL($"{(string)buttonSetting.gameUrl}&{referrerQueryStringPart}");
          // Reported after either branch, with the kind matching the action that was attempted.
          analytics.report(new AE_XPromo_Game(isInstalled ? AE_XPromo_Game.Kind.Open : AE_XPromo_Game.Kind.Download, bundleId));
        });

        backing.gameName.text = buttonSetting.name;
        backing.tagLine.text = buttonSetting.tagLine;
        backing.description.text = buttonSetting.description;
        
        
        new ImageFromWWW.Init(backing.icon, iconTexture).forSideEffects();

        if (buttonSetting.promoImageUrls.Length > 0) {
          {
            var urls = buttonSetting.promoImageUrls;
            // Stops at the smaller of the URL count and the slot count: with 5 URLs and 3 slots,
            // slots 0 to 2 are filled and the last two URLs are ignored.
            for (var i = 0; i < urls.Length && i < backing.extraImages.Count; i++) {
              var promo = new PromoImage(s(i), urls[i]);
              dt.track(promo);
              // Each call builds a fresh image binding on the main slot from the full image, with
              // errors dropped.
              void setSelected() => new ImageFromWWW.Init(backing.selectedImageFromWww, promo.main.strict.asNonCancellable().dropError()).forSideEffects();
              var image = new ImageFromWWW.Init(backing.extraImages[i], promo.thumbnail.asNonCancellable().dropError());
              // The first thumbnail's image is preselected so the main slot isn't empty.
              if (i == 0) setSelected();
              image.backing.gameObject.uiClick().subscribe(dt, _ => setSelected());
              backing.extraImages[i].gameObject.SetActive(true);
            }

            // Hides the slots left over: with 2 URLs and 4 slots, slots 2 and 3 are hidden; with
            // more URLs than slots, this loop doesn't run.
            for (var i = urls.Length; i < backing.extraImages.Count; i++) {
              backing.extraImages[i].gameObject.SetActive(false);
            }
          }
        }
        else {
          // With no promo URLs, every thumbnail is hidden and the main image is never set.
          foreach (var extraImage in backing.extraImages) extraImage.gameObject.SetActive(false);
        }

        backing.gameObject.SetActive(true);
      }

      /// <summary>
      /// Subscriptions and promo images are released before the popup is hidden.
      /// </summary>
      public void Dispose() {
        dt.Dispose();
        backing.gameObject.SetActive(false);
      }
    }
  }
}
