// Stand-in for the maker's library (com.beltelor.LORVARELLib.Functional): Either, a left or a right value.
using System;

namespace com.beltelor.LORVARELLib.Functional {
  [Serializable] public readonly struct Either<A, B> {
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
    public A leftOrThrow => isLeft ? left : throw new InvalidOperationException($"Either is Right({right}), not Left");

    public C fold<C>(Func<A, C> onLeft, Func<B, C> onRight) => isRight ? onRight(right) : onLeft(left);
    public void voidFold(Action<A> onLeft, Action<B> onRight) { if (isRight) onRight(right); else onLeft(left); }
    public Either<A, C> map<C>(Func<B, C> f) => mapRight(f);
    public Either<A, C> mapRight<C>(Func<B, C> f) => isRight ? new Either<A, C>(f(right)) : new Either<A, C>(left);
    public Either<C, B> mapLeft<C>(Func<A, C> f) => isRight ? new Either<C, B>(right) : new Either<C, B>(f(left));
    public Either<A, C> flatMap<C>(Func<B, Either<A, C>> f) => isRight ? f(right) : new Either<A, C>(left);

    public override string ToString() => isRight ? $"Right({right})" : $"Left({left})";
  }

  public static class EitherExts {
    public static Either<A, B> flatten<A, B>(this Either<A, Either<A, B>> e) => e.flatMap(x => x);
  }
}
