/*
 * Holds two callbacks, start and finish, each taking a value of type A.
 */
using System;

namespace Assets.Code.Init {
  public struct StageReporting<A> {
    public Act<A> start, finish;

    public StageReporting(Act<A> start, Act<A> finish) {
      this.start = start;
      this.finish = finish;
    }
  }
}
