/*
 * Value types and factories for the functional layer: a Unit singleton that stands for no result,
 * readonly pairs and triples that print as tuples, and static helpers that build Option, Either,
 * tuples and lists with their type arguments inferred from the call.
 */
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Functional {
  public readonly struct Unit {
    public static readonly Unit instance = new Unit();
    public override string ToString() => "()";
  }

  public readonly struct Tpl<A, B> {
    public readonly A _1;
    public readonly B _2;
    public Tpl(A _1, B _2) { this._1 = _1; this._2 = _2; }
    public override string ToString() => $"({_1}, {_2})";
  }

  public readonly struct Tpl<A, B, C> {
    public readonly A _1;
    public readonly B _2;
    public readonly C _3;
    public Tpl(A _1, B _2, C _3) { this._1 = _1; this._2 = _2; this._3 = _3; }
    public override string ToString() => $"({_1}, {_2}, {_3})";
  }

  public static class BoolExts {
    /// <summary>some(f()) when true, none (f not called) when false.</summary>
    public static Option<A> opt<A>(this bool b, System.Fn<A> f) => b ? F.some(f()) : F.none<A>();
  }

  public static class F {
    public static Unit unit => Unit.instance;
    /// <summary>
    /// default(Option) has isDefined false, and that is exactly what none is.
    /// </summary>
    public static Option<A> none<A>() => default;
    public static Option<A> some<A>(A a) => new Option<A>(a);
    /// <summary>None for null, some otherwise.</summary>
    public static Option<A> opt<A>(A a) => a == null ? default : new Option<A>(a);
    public static Tpl<A, B> t<A, B>(A a, B b) => new Tpl<A, B>(a, b);
    public static Tpl<A, B, C> t<A, B, C>(A a, B b, C c) => new Tpl<A, B, C>(a, b, c);
    public static Either<A, B> left<A, B>(A a) => Either<A, B>.Left(a);
    public static Either<A, B> right<A, B>(B b) => Either<A, B>.Right(b);
    public static List<A> list<A>(params A[] items) => new List<A>(items);
  }
}
