/*
 * A two-case value that stores both fields and lets isRight say which one counts, with the other
 * left at its default. fold, mapRight and flatMapRight call only the function for the side that is
 * present, so a Left passes through a chain of mapRight and flatMapRight untouched.
 */
using System;

namespace com.beltelor.LORVARELLib.Functional {
  /// <summary>Left (by convention an error) or Right (a result).</summary>
  public readonly struct Either<A, B> {
    readonly A left;
    readonly B right;
    /// <summary>
    /// default(Either) has this false, so it reads as a Left holding default(A).
    /// </summary>
    public readonly bool isRight;

    Either(A left, B right, bool isRight) { this.left = left; this.right = right; this.isRight = isRight; }
    public static Either<A, B> Left(A a) => new Either<A, B>(a, default, false);
    public static Either<A, B> Right(B b) => new Either<A, B>(default, b, true);

    public bool isLeft => !isRight;
    public Option<A> leftValue => isRight ? default : new Option<A>(left);
    public Option<B> rightValue => isRight ? new Option<B>(right) : default;

    public C fold<C>(Fn<A, C> onLeft, Fn<B, C> onRight) => isRight ? onRight(right) : onLeft(left);
    public Either<A, C> mapRight<C>(Fn<B, C> f) =>
      isRight ? Either<A, C>.Right(f(right)) : Either<A, C>.Left(left);
    public Either<A, C> flatMapRight<C>(Fn<B, Either<A, C>> f) =>
      isRight ? f(right) : Either<A, C>.Left(left);

    public override string ToString() => isRight ? $"Right({right})" : $"Left({left})";
  }
}
