// Stand-in for the maker's library (com.beltelor.LORVARELLib.Android.Bindings.android.video): the device's video player. No device here: nothing plays, so neither callback runs.
using System;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Logger;

namespace com.beltelor.LORVARELLib.Android.Bindings.android.video {
  public class VideoPlayer {
    // onStart would run when the video starts, onWatched when it has been watched.
    public static VideoPlayer create(Action onStart, Action onWatched) => new VideoPlayer();

    public void playFromStreamingAssets(string fileName, Url clickUrl) =>
      Log.d.info($"{nameof(VideoPlayer)}: no video player here, not playing '{fileName}' ({clickUrl}).");
  }
}
