using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Collection {
  /// <summary>
  /// Goes round the items endlessly, each repeated its count times in a row: (a, 2), (b, 1) gives
  /// a, a, b, a, a, b, ... A position is an index into that cycle of totalCount steps.
  /// </summary>
  public class CarouselEmitter<A> {
    static readonly Random random = new Random();

    public readonly IList<Tpl<A, int>> itemsWithCounts;
    /// <summary>The sum of the counts (a negative count counts as 0).</summary>
    public readonly int totalCount;
    readonly A[] cycle;

    public CarouselEmitter(IEnumerable<Tpl<A, int>> itemsWithCounts) {
      this.itemsWithCounts = itemsWithCounts.ToList().AsReadOnly();
      cycle = this.itemsWithCounts.SelectMany(t => Enumerable.Repeat(t._1, Math.Max(0, t._2))).ToArray();
      totalCount = cycle.Length;
    }

    public IEnumerator<A> GetEnumerator() => GetEnumerator(0);

    /// <summary>Starts at position index, taken modulo totalCount.</summary>
    public IEnumerator<A> GetEnumerator(int index) {
      if (totalCount == 0) yield break;
      for (var i = (index % totalCount + totalCount) % totalCount; ; i = (i + 1) % totalCount)
        yield return cycle[i];
    }

    /// <summary>Starts at a random position.</summary>
    public IEnumerator<A> GetRandomSkipEnumerator() => GetEnumerator(random.Next(Math.Max(1, totalCount)));
  }
}
