// The game's level-finished counter tween: moves a number evenly to a target over a time, then calls back.
using System;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace Assets.Code.Screens.LevelFinish {
  public class LinearTweenData {
    readonly IRxRef<int> number;
    readonly int from, to;
    readonly float duration;
    readonly Action onComplete;
    float elapsed;

    public LinearTweenData(IRxRef<int> number, int to, Duration duration, Action onComplete) {
      this.number = number;
      from = number.value;
      this.to = to;
      this.duration = duration.seconds;
      this.onComplete = onComplete;
    }

    // Advances by deltaTime; true once the target is reached and the callback has run.
    public bool update(float deltaTime) {
      elapsed += deltaTime;
      var t = duration <= 0 ? 1 : Mathf.Clamp01(elapsed / duration);
      number.value = Mathf.RoundToInt(Mathf.Lerp(from, to, t));
      if (t < 1) return false;
      onComplete?.Invoke();
      return true;
    }
  }
}
