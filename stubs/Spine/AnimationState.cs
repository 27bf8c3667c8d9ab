// Stand-in for the Spine runtime (Spine): the animation state, playing animations on tracks over time.
using System;
using System.Collections.Generic;

namespace Spine {
  public class AnimationStateData {
    public readonly SkeletonData skeletonData;
    public AnimationStateData(SkeletonData skeletonData) { this.skeletonData = skeletonData; }
  }

  public class TrackEntry {
    public Animation Animation { get; internal set; }
    public bool Loop { get; set; }
    public float TrackTime { get; set; }
    // The least speed the entry plays at, whatever the scaled time says (a share of unscaled time).
    public float timeScaleMinimum;
    public bool IsComplete => TrackTime >= Animation.duration;
  }

  public class AnimationState {
    readonly AnimationStateData data;
    readonly List<TrackEntry> tracks = new List<TrackEntry>();

    public AnimationState(AnimationStateData data) { this.data = data; }

    public TrackEntry GetCurrent(int trackIndex) => trackIndex < tracks.Count ? tracks[trackIndex] : null;

    public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop) {
      var a = data.skeletonData.FindAnimation(animationName);
      if (a == null) throw new ArgumentException("Animation not found: " + animationName, nameof(animationName));
      while (tracks.Count <= trackIndex) tracks.Add(null);
      return tracks[trackIndex] = new TrackEntry { Animation = a, Loop = loop };
    }

    public void ClearTrack(int trackIndex) { if (trackIndex < tracks.Count) tracks[trackIndex] = null; }

    public void Update(float delta, float unscaledDelta) {
      foreach (var e in tracks)
        if (e != null) e.TrackTime += Math.Max(delta, unscaledDelta * e.timeScaleMinimum);
    }

    // Poses are not computed here: nothing is drawn.
    public bool Apply(Skeleton skeleton) => tracks.Exists(e => e != null);
  }
}
