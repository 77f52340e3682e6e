/*
 * Extension helpers over the library's Option and Either: wrapping a value, chaining actions,
 * mapping arrays, lookups that give none for a missing key or an out-of-range index, bracketed
 * text for any enumerable, and invariant-culture number parsing that returns an error message as
 * Left.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class AnyExts {
    /// <summary>
    /// Always some, even for null; F.opt is the variant that turns null into none.
    /// </summary>
    public static Option<A> some<A>(this A a) => F.some(a);
  }

  public static class ActExts {
    public static Act andThen(this Act first, Act second) => () => { first(); second(); };
  }

  public static class CollectionExts {
    public static B[] map<A, B>(this A[] arr, Fn<A, B> f) {
      var res = new B[arr.Length];
      for (var i = 0; i < arr.Length; i++) res[i] = f(arr[i]);
      return res;
    }

    public static Option<V> get<K, V>(this IDictionary<K, V> dict, K key) =>
      dict.TryGetValue(key, out var v) ? F.some(v) : F.none<V>();

    public static Option<A> get<A>(this A[] arr, int index) =>
      index >= 0 && index < arr.Length ? F.some(arr[index]) : F.none<A>();

    /// <summary>
    /// "[a, b]"; newlines puts each element on its own line; withTypeName prefixes the
    /// collection's type name, e.g. "List[a, b]".
    /// </summary>
    public static string asString(this IEnumerable enumerable, bool newlines = true, bool withTypeName = false) {
      var sb = new StringBuilder();
      // Generic type names end in a backtick and arity, so List`1 becomes List.
      if (withTypeName) sb.Append(enumerable.GetType().Name.Split('`')[0]);
      sb.Append('[');
      var first = true;
      foreach (var a in enumerable) {
        if (!first) sb.Append(',');
        // With newlines each element starts on its own indented line; otherwise elements after the
        // first get ", ", so {1, 2} gives "[1, 2]".
        if (newlines) sb.Append("\n  ");
        else if (!first) sb.Append(' ');
        sb.Append(a);
        first = false;
      }
      // An empty collection stays "[]", with no trailing newline.
      if (newlines && !first) sb.Append('\n');
      return sb.Append(']').ToString();
    }
  }

  public static class StringExts {
    /// <summary>
    /// NumberStyles.Integer allows a sign and surrounding spaces but no separators, so null,
    /// "1,000" or an overflowing "3000000000" all give Left.
    /// </summary>
    public static Either<string, int> parseInt(this string s) =>
      int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v)
        ? F.right<string, int>(v) : F.left<string, int>($"Can't parse '{s}' as int");

    public static Either<string, long> parseLong(this string s) =>
      long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var v)
        ? F.right<string, long>(v) : F.left<string, long>($"Can't parse '{s}' as long");
  }
}
