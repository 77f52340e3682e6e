/*
 * Wraps a parsed JSON document as an IConfig. parseJson clones the root element so it outlives the
 * disposed JsonDocument. Each sub-config shares that tree and carries a longer scope prefix, which
 * appears only in error messages. Every getter goes through lookup, which walks the dotted key,
 * then opt, which checks the JSON kind, and then get, which turns none into a missing-key error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Configuration {
  /// <summary>
  /// A configuration object. Keys are dotted paths: "game.too-early-penalty" is "too-early-penalty"
  /// inside "game". get* throw ConfigException on a missing or wrongly typed key; opt* give none
  /// for a missing (or null) key and throw for a wrongly typed one.
  /// </summary>
  public interface IConfig {
    int getInt(string key);
    float getFloat(string key);
    bool getBool(string key);
    string getString(string key);
    IConfig getSubConfig(string key);
    IList<IConfig> getSubConfigList(string key);
    Option<bool> optBool(string key);
    Option<int> optInt(string key);
    Option<float> optFloat(string key);
    Option<string> optString(string key);
    Option<IList<string>> optStringList(string key);
    Option<IConfig> optSubConfig(string key);
    Option<IList<IConfig>> optSubConfigList(string key);
  }

  public class ConfigException : Exception {
    public ConfigException(string message) : base(message) {}
  }

  public class Config : IConfig {
    /// <summary>
    /// Trailing commas and comments are accepted in the JSON.
    /// </summary>
    static readonly JsonDocumentOptions options =
      new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

    readonly JsonElement root;
    /// <summary>The path of this config from the root, e.g. "game." ("" for the root).</summary>
    readonly string scope;

    Config(JsonElement root, string scope) { this.root = root; this.scope = scope; }

    /// <summary>Throws ConfigException for bad JSON or a root that is not an object.</summary>
    public static IConfig parseJson(string json) {
      JsonElement root;
      try {
        // The clone is needed because disposing the document invalidates the elements taken from
        // it.
        using (var doc = JsonDocument.Parse(json ?? "", options)) root = doc.RootElement.Clone();
      }
      catch (JsonException e) { throw new ConfigException("Bad configuration JSON: " + e.Message); }
      if (root.ValueKind != JsonValueKind.Object) throw new ConfigException("Configuration root is not an object");
      return new Config(root, "");
    }

    Option<JsonElement> lookup(string key) {
      var cur = root;
      // Each part steps one object level down. A non-object along the way or an absent property
      // gives none, so "a.b" on {"a": 5} is reported as missing rather than as the wrong type.
      foreach (var part in key.Split('.')) {
        if (cur.ValueKind != JsonValueKind.Object || !cur.TryGetProperty(part, out cur)) return default;
      }
      // An explicit JSON null counts as missing, so opt* give none and get* report the key as
      // missing.
      return cur.ValueKind == JsonValueKind.Null ? default : F.some(cur);
    }

    /// <summary>
    /// For a value that is present, parse decides. If it returns none, the key exists with the
    /// wrong kind, and the error shows the full scoped path and the raw JSON.
    /// </summary>
    Option<A> opt<A>(string key, string type, Fn<JsonElement, Option<A>> parse) =>
      lookup(key).map(e => parse(e).getOrElse(() =>
        throw new ConfigException($"'{scope}{key}' is not {type}: {e.GetRawText()}")));

    A get<A>(string key, Option<A> opt) =>
      opt.getOrElse(() => throw new ConfigException($"'{scope}{key}' is missing"));

    static Option<A> when<A>(bool ok, Fn<A> f) => ok ? F.some(f()) : F.none<A>();

    /// <summary>
    /// Every element must have the given kind, so ["a", 1] fails as a whole, while an empty array
    /// passes and gives an empty list.
    /// </summary>
    static Option<IList<A>> list<A>(JsonElement e, JsonValueKind kind, Fn<JsonElement, int, A> f) =>
      when(e.ValueKind == JsonValueKind.Array && e.EnumerateArray().All(a => a.ValueKind == kind),
        () => (IList<A>) e.EnumerateArray().Select((a, i) => f(a, i)).ToList().AsReadOnly());

    public Option<bool> optBool(string key) => opt(key, "a bool", e =>
      when(e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False, e.GetBoolean));

    /// <summary>
    /// Numbers that do not fit an Int32, such as 2.5 or 3000000000, are rejected as not an int.
    /// </summary>
    public Option<int> optInt(string key) => opt(key, "an int", e =>
      when(e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out _), e.GetInt32));

    /// <summary>
    /// Any JSON number is accepted and narrowed from double to float, so very large or very precise
    /// values can lose precision.
    /// </summary>
    public Option<float> optFloat(string key) => opt(key, "a number", e =>
      when(e.ValueKind == JsonValueKind.Number, () => (float) e.GetDouble()));

    public Option<string> optString(string key) => opt(key, "a string", e =>
      when(e.ValueKind == JsonValueKind.String, e.GetString));

    public Option<IList<string>> optStringList(string key) => opt(key, "a list of strings", e =>
      list(e, JsonValueKind.String, (a, _) => a.GetString()));

    /// <summary>
    /// The child scope appends the key and a dot, so the root key "game" gives the scope "game."
    /// for error messages.
    /// </summary>
    public Option<IConfig> optSubConfig(string key) => opt(key, "an object", e =>
      when(e.ValueKind == JsonValueKind.Object, () => (IConfig) new Config(e, scope + key + ".")));

    public Option<IList<IConfig>> optSubConfigList(string key) => opt(key, "a list of objects", e =>
      list(e, JsonValueKind.Object, (a, i) => (IConfig) new Config(a, $"{scope}{key}[{i}].")));

    public int getInt(string key) => get(key, optInt(key));
    public float getFloat(string key) => get(key, optFloat(key));
    public bool getBool(string key) => get(key, optBool(key));
    public string getString(string key) => get(key, optString(key));
    public IConfig getSubConfig(string key) => get(key, optSubConfig(key));
    public IList<IConfig> getSubConfigList(string key) => get(key, optSubConfigList(key));

    public override string ToString() => $"Config({scope}: {root.GetRawText()})";
  }
}
