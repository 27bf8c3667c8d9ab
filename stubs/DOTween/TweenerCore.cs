// Stand-in for DOTween (DG.Tweening.Core): a tweener moving a value from its start to its end through a getter and setter.
using System;

namespace DG.Tweening.Core {
  public delegate T DOGetter<out T>();
  public delegate void DOSetter<in T>(T pNewValue);

  public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct {
    public TPlugOptions plugOptions;
    internal T2 startValue, endValue;
    readonly DOGetter<T1> getter;
    readonly DOSetter<T1> setter;
    // read: current value as a start; lerp: value at an eased fraction; add: end made relative to start.
    internal Func<T1, T2> read;
    internal Func<T2, T2, float, T1> lerp;
    internal Func<T2, T2, T2> add;

    internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration) {
      this.getter = getter;
      this.setter = setter;
      this.endValue = endValue;
      this.duration = duration;
    }

    internal override void startup() {
      base.startup();
      startValue = read(getter());
      if (isRelative && add != null) endValue = add(startValue, endValue);
    }

    internal override void makeFrom() {
      startup();
      var s = startValue;
      startValue = endValue;
      endValue = s;
      setter(lerp(startValue, endValue, 0));
    }

    internal override void apply(float pos, int loop, bool callbacks) => setter(lerp(startValue, endValue, eased(pos, loop)));

    public override Tweener ChangeStartValue(object newStartValue, float newDuration = -1) {
      if (!startupDone) startup();
      startValue = (T2) newStartValue;
      if (newDuration > 0) duration = newDuration;
      return this;
    }
  }
}
