using System;
using System.Collections;
using System.Collections.Generic;

namespace com.beltelor.LORVARELLib.Collection {
  /// <summary>A one-to-one map, looked up either way: map[a] gives its b, map[b] its a.</summary>
  public class BiMap<A, B> : IEnumerable<KeyValuePair<A, B>> {
    readonly Dictionary<A, B> aToB = new Dictionary<A, B>();
    readonly Dictionary<B, A> bToA = new Dictionary<B, A>();

    /// <summary>Throws ArgumentException when either side is already mapped.</summary>
    public void Add(A a, B b) {
      if (aToB.ContainsKey(a) || bToA.ContainsKey(b))
        throw new ArgumentException($"BiMap already maps {a} or {b}");
      aToB.Add(a, b);
      bToA.Add(b, a);
    }

    public B this[A a] => aToB[a];
    public A this[B b] => bToA[b];

    public IEnumerator<KeyValuePair<A, B>> GetEnumerator() => aToB.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
