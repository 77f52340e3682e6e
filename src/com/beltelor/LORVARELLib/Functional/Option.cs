/*
 * Stores a value beside a flag that only the public constructor sets, so new Option(null) counts
 * as defined while default counts as none. map, flatMap, fold and each call their function only in
 * the matching case, and tap returns the unchanged Option after each, so calls can be chained.
 */
using System;

namespace com.beltelor.LORVARELLib.Functional {
  /// <summary>A value that may be absent. default(Option&lt;A&gt;) is none.</summary>
  public readonly struct Option<A> {
    readonly A value;
    public readonly bool isDefined;

    public Option(A value) { this.value = value; isDefined = true; }

    public bool isEmpty => !isDefined;

    public void each(Act<A> f) { if (isDefined) f(value); }
    public Option<A> tap(Act<A> f) { each(f); return this; }
    public Option<B> map<B>(Fn<A, B> f) => isDefined ? new Option<B>(f(value)) : default;
    public Option<B> flatMap<B>(Fn<A, Option<B>> f) => isDefined ? f(value) : default;
    public B fold<B>(Fn<B> ifEmpty, Fn<A, B> ifDefined) => isDefined ? ifDefined(value) : ifEmpty();
    public A getOrElse(A orElse) => isDefined ? value : orElse;
    public A getOrElse(Fn<A> orElse) => isDefined ? value : orElse();
    /// <summary>The value, or default(A) (null for classes) when empty.</summary>
    public A orNull() => isDefined ? value : default;

    public override string ToString() => isDefined ? $"Some({value})" : "None";
  }
}
