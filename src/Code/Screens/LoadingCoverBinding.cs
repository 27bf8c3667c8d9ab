/*
 * Drives a loading cover whose GameObject is shown while any load is counted or while unused-asset
 * cleanup runs, with an optional progress bar for one progress-reporting load. Callers pair each
 * startedLoading with a finishedLoading. The load count and the cleanup flag are reactive values
 * zipped into isActive, and its subscription switches the cover on and off. When the last load
 * finishes, Resources.UnloadUnusedAssets runs, and the cover stays up until that operation
 * completes.
 */
using System;
using System.Collections.Immutable;
using System.Globalization;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Assets.Code.Screens {
  public class LoadingCoverBinding : MonoBehaviour {
    [SerializeField, NotNull] private Image loadingText;
    [SerializeField, NotNull, FormerlySerializedAs("slider")] private Slider progressBar;

    public sealed class Init {
      readonly LoadingCoverBinding backing;
      readonly ILog log;

      /// <summary>
      /// Number of loads currently in progress.
      /// </summary>
      readonly IRxRef<uint> count = RxRef.a(0u);
      readonly IRxRef<bool> cleanupUnderway = RxRef.a(false);

      public readonly IRxVal<bool> isActive;
      bool showLoadingBar;

      public Init(LoadingCoverBinding backing, Sprite loadingTextImage, ILog __log = null) {
        this.backing = backing;
        log = (__log ?? Log.d).withScope(nameof(LoadingCoverBinding));

        backing.loadingText.sprite = loadingTextImage;
        // Cleanup keeps the cover up even at zero loads, e.g. count 0 with cleanup true gives
        // true.
        isActive = count.zip(cleanupUnderway, (cnt, cleanup) => cleanup || cnt != 0);
        isActive.subscribe(backing.gameObject, backing.gameObject.SetActive);
      }

      public void startedLoading(bool showLoadingBar) {
        // showLoadingBar is not cleared by finishedLoading, so a new progress load is only
        // rejected while the cover is still active.
        if (this.showLoadingBar && isActive.value) {
          log.error(new LogEntry(
            $"{nameof(startedLoading)}({showLoadingBar}) called while a load with progress already exists. " +
            "There should only be one thing loading with progress at the time.",
            ImmutableArray<Tpl<string, string>>.Empty,
            ImmutableArray.Create(F.t("count", count.ToString())),
            default(Option<Backtrace>), default(Option<UnityEngine.Object>)
          ));
        }
        else {
          this.showLoadingBar = showLoadingBar;
          backing.progressBar.gameObject.SetActive(showLoadingBar);
          // Resetting to 0 matters because setProgress only ever raises the bar via Math.Max.
          if (showLoadingBar) setProgressRaw(0);
        }
        // The count rises even after the error branch, so the caller must still call
        // finishedLoading.
        count.value++;
      }

      public void finishedLoading() {
        if (count.value != 0) {
          if (count.value == 1) {
            // The flag is raised before the count drops from 1 to 0, so isActive stays true with
            // no gap before cleanup.
            cleanupUnderway.value = true;
            Resources.UnloadUnusedAssets().toFuture().onComplete(_ => cleanupUnderway.value = false);
          }
          count.value--;
        }
        else log.error($"{nameof(finishedLoading)} called when nothing is loading as far as we know");
      }

      public void setProgress(float percent) {
        if (!isActive.value || !showLoadingBar) {
          log.error(new LogEntry(
            $"{nameof(setProgress)} called in a bad state!",
            ImmutableArray<Tpl<string, string>>.Empty,
            ImmutableArray.Create(
              F.t("percent", percent.ToString(CultureInfo.InvariantCulture)), F.t("count", count.ToString()),
              F.t("showLoadingBar", showLoadingBar.ToString())
            ),
            default(Option<Backtrace>), default(Option<UnityEngine.Object>)
          ));
        }

        // The bar never moves backwards: at 0.6, a call with 0.4 leaves it at 0.6. The value is
        // applied even after the error is logged.
        setProgressRaw(Math.Max(backing.progressBar.value, percent));
      }

      private void setProgressRaw(float percent) => backing.progressBar.value = percent;
    }
  }
}
