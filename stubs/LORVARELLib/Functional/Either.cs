// Stand-in for the maker's library (com.beltelor.LORVARELLib.Functional): Either, a left or a right value.
using System;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Functional {
  public readonly struct Either<A, B> : IEquatable<Either<A, B>> {
    readonly A left;
    readonly B right;
    public readonly bool isRight;

    public Either(A left) { this.left = left; right = default; isRight = false; }
    public Either(B right) { left = default; this.right = right; isRight = true; }

    public static implicit operator Either<A, B>(A a) => new Either<A, B>(a);
    public static implicit operator Either<A, B>(B b) => new Either<A, B>(b);

    public bool isLeft => !isRight;
    public A __unsafeGetLeft => left;
    public B __unsafeGetRight => right;
    public Option<A> leftValue => isLeft ? new Option<A>(left) : Option<A>.None;
    public Option<B> rightValue => isRight ? new Option<B>(right) : Option<B>.None;
    public B rightOrThrow => isRight ? right : throw new InvalidOperationException($"Either is Left({left}), not Right");

    public C fold<C>(Func<A, C> onLeft, Func<B, C> onRight) => isRight ? onRight(right) : onLeft(left);
    public void voidFold(Action<A> onLeft, Action<B> onRight) { if (isRight) onRight(right); else onLeft(left); }
    public Either<A, C> map<C>(Func<B, C> f) => mapRight(f);
    public Either<C, D> map<C, D>(Func<A, C> onLeft, Func<B, D> onRight) =>
      isRight ? new Either<C, D>(onRight(right)) : new Either<C, D>(onLeft(left));
    public Either<A, C> mapRight<C>(Func<B, C> f) => isRight ? new Either<A, C>(f(right)) : new Either<A, C>(left);

    public bool Equals(Either<A, B> o) => isRight == o.isRight && (isRight
      ? EqualityComparer<B>.Default.Equals(right, o.right) : EqualityComparer<A>.Default.Equals(left, o.left));
    public override bool Equals(object o) => o is Either<A, B> e && Equals(e);
    public override int GetHashCode() =>
      isRight ? EqualityComparer<B>.Default.GetHashCode(right) : EqualityComparer<A>.Default.GetHashCode(left);
    public override string ToString() => isRight ? $"Right({right})" : $"Left({left})";
  }

  public readonly struct LeftBuilder<A> {
    readonly A a;
    public LeftBuilder(A a) { this.a = a; }
    public Either<A, B> r<B>() => new Either<A, B>(a);
  }

  public readonly struct RightBuilder<B> {
    readonly B b;
    public RightBuilder(B b) { this.b = b; }
    public Either<A, B> l<A>() => new Either<A, B>(b);
  }

  public static class EitherExts {
    public static LeftBuilder<A> left<A>(this A a) => new LeftBuilder<A>(a);
    public static RightBuilder<B> right<B>(this B b) => new RightBuilder<B>(b);
    // The right value, or None after logging the message with the left one.
    public static Option<B> getOrLog<A, B>(this Either<A, B> e, string message, UnityEngine.Object context = null) {
      if (e.isLeft) UnityEngine.Debug.LogError($"{message}: {e.__unsafeGetLeft}", context);
      return e.rightValue;
    }
  }
}
