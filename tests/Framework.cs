/*
 * Unit-level tests of library and helper code: store product pairing, the licence check's failure
 * paths, transform and clamp helpers, the resource loader's caches, enabling and disabling GUI
 * managers, config path lookup and its errors, the carousel emitter, reactive refs and streams,
 * and futures. Most tests start with G.Reset to get an empty world and a fresh log. ConfigTests,
 * CarouselTests, the RxRef test and the map test need no world and skip it.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using com.beltelor;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.Android;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using Store;
using UnityEngine;
using Xunit;

public class StoreTests {
  [Fact]
  public void RequestProductDataPairsEachFetchedProductWithItsDefinition() {
    G.Reset();
    Data.FetchedProduct[] got = null;
    var car = Data.CARS[0];
    // A plain product definition and a car definition are requested together. The callback gets
    // one fetched product for each, in request order, carrying the second id, the fetched title
    // and price, and the definition's value and cost.
    new[] { new Data.ProductDef("ios.gold", "and.gold", 7, 150), car }.requestProductData(p => got = p);
    // Only the second id of each definition appears in the product data request.
    Assert.Contains($"Billing: product data for and.gold, {car.androidId}", G.log.ToString());
    Assert.Equal(new[] { "and.gold", car.androidId }, got.Select(p => p.id));
    Assert.Equal(new[] { "gold", "car_4" }, got.Select(p => p.title));
    Assert.Equal(new[] { "price of gold", "price of car_4" }, got.Select(p => p.price));
    Assert.Equal(new[] { (7, 150), (4, 99) }, got.Select(p => (p.value, p.cost)));
  }
}

public class LVLCheckerTests {
  [Fact]
  public void RefusedLicenceFailsTheFuture() {
    G.Reset();
    // The public key comes from a freshly generated pair, so no response can validate against it.
    using var rsa = RSA.Create(2048);
    var result = LVLChecker.check(5, Convert.ToBase64String(rsa.ExportSubjectPublicKeyInfo()));
    // The check completes later; running 0.2 seconds lets its future fail with the validation
    // error.
    Engine.Run(0.2f);
    var error = result.value.orNull().leftValue.orNull();
    Assert.IsType<IllegalStateException>(error);
    Assert.Equal("Cannot validate server response!", error.Message);
  }

  [Fact]
  public void KeyThatIsNotBase64ThrowsAtOnce() {
    G.Reset();
    // A key that is not base64 fails at once with FormatException, not through the future.
    Assert.Throws<FormatException>(() => LVLChecker.check(5, "not base64!"));
  }
}

public class HelpersTests {
  [Fact]
  public void TransformSettersFindSafeAndClamp() {
    G.Reset();
    var parent = new GameObject("P").transform;
    parent.position = new Vector3(10, 10, 10);
    parent.localScale = Vector3.one * 2;
    var child = new GameObject("C").transform;
    child.parent = parent;
    // With the parent at 10 and scale 2, the world setters convert through the parent: x 4 becomes
    // local (4 − 10) / 2 = −3, and y 6 becomes −2.
    child.SetX(4);
    child.SetY(6);
    child.SetLocalZ(1);
    Assert.Equal(new Vector3(-3, -2, 1).ToString(), child.localPosition.ToString());
    // The local setters work the other way: local 1 and 2 give world 10 + 2 × 1 = 12 and 10 + 2 ×
    // 2 = 14, while SetZ(0) sets world z directly.
    child.SetLocalX(1);
    child.SetLocalY(2);
    child.SetZ(0);
    Assert.Equal(new Vector3(12, 14, 0).ToString(), child.position.ToString());
    Assert.Same(child, parent.FindSafe("C"));
    // A missing child gives null and a logged message naming both the child and the parent,
    // instead of throwing.
    Assert.Null(parent.FindSafe("D"));
    Assert.Contains("Expected to find child object 'D' in 'P'", G.log.ToString());
    // Clamp moves values below or above the bounds onto the bounds, which are inclusive.
    Assert.Equal(new[] { 0, 5, 10 }, new[] { -1, 5, 15 }.Select(v => v.Clamp(0, 10)));
  }

  [Fact]
  public void ResourceLoaderCachesPrefabsAndMisses_PlacesUnderAParent() {
    G.Reset();
    // The names are unique per run, so cached entries from other tests cannot interfere.
    string miss = "T" + Guid.NewGuid().ToString("N"), hit = miss + "h";
    string File(string name) => Path.Combine(G.dir, "Resources", name + ".json");
    System.IO.File.WriteAllText(File(hit), """{"name": "H"}""");
    // A hit is instantiated as a clone; a miss throws ArgumentException.
    Assert.Equal("H(Clone)", ResourceLoader.Instantiate(hit).name);
    Assert.Throws<ArgumentException>(() => ResourceLoader.Instantiate(miss));
    // After the file moves to the missed name, both results stay the cached ones: the miss keeps
    // throwing and the hit still instantiates.
    System.IO.File.Move(File(hit), File(miss));
    try {
      Assert.Throws<ArgumentException>(() => ResourceLoader.Instantiate(miss));
      Assert.Equal("H(Clone)", ResourceLoader.Instantiate(hit).name);
    } finally {
      System.IO.File.Delete(File(miss));
    }
    var parent = new GameObject("P");
    parent.transform.position = new Vector3(5, 0, 0);
    // Without the flag the prefab keeps its world position, so its local x of −5 is its world x
    // less the parent's 5. With the flag it lands on the parent's origin.
    Assert.Equal(new Vector3(-5, 5, 20).ToString(), ResourceLoader.Instantiate("Prefabs/Animated Camera", parent).transform.localPosition.ToString());
    Assert.Equal(Vector3.zero, ResourceLoader.Instantiate("Prefabs/Animated Camera", parent, true).transform.localPosition);
  }

  [Fact]
  public void DFGuiUtilDisablesTheActiveManagersAndHandsBackThoseItDisabled() {
    G.Boot();
    var idle = new GameObject("Idle").AddComponent<dfGUIManager>();
    // A manager that is already disabled does not count as one that disable turned off.
    idle.enabled = false;
    var off = DFGuiUtil.disable();
    // Disabling every active manager leaves nothing rendered, and only the one manager it turned
    // off is returned.
    Assert.Equal("", G.Show);
    Assert.Single(off);
    // Enabling restores just the returned managers and leaves the idle one off.
    DFGuiUtil.enable(off);
    Assert.Contains("Play", G.Show);
    Assert.False(idle.enabled);
  }
}

public class ConfigTests {
  /// <summary>
  /// The shared config holds nested objects, a list of objects, a list of strings and a null value
  /// for the lookups below.
  /// </summary>
  static readonly IConfig c = Config.parseJson("""
    {"a": {"b": {"n": 3, "s": "x", "f": 1.5, "l": [{"k": 1}], "sl": ["p", "q"]}}, "z": null}
    """);

  [Fact]
  public void DottedPathsReachNestedKeys_ErrorsNameTheFullPath() {
    // Dotted paths descend through objects, and a float reads back as a float.
    Assert.Equal(3, c.getInt("a.b.n"));
    Assert.Equal(1.5f, c.getFloat("a.b.f"));
    var b = c.getSubConfig("a").getSubConfig("b");
    Assert.Equal("x", b.getString("s"));
    Assert.Equal(new[] { "p", "q" }, c.optStringList("a.b.sl").orNull());
    // Items taken from a list remember their full path, so an error inside one names 'a.b.l[0].m'.
    var item = c.getSubConfigList("a.b.l")[0];
    Assert.Equal(1, item.getInt("k"));
    Assert.Equal("'a.b.l[0].m' is missing", Assert.Throws<ConfigException>(() => item.getInt("m")).Message);
  }

  [Fact]
  public void MissingKeysAreNone_WrongTypesThrow_BadJsonThrows() {
    // The opt methods return none for a missing key, for a null value and for a path that runs
    // through a number.
    Assert.False(c.optInt("a.b.missing").isDefined);
    Assert.False(c.optInt("z").isDefined);
    Assert.False(c.optString("a.b.n.deeper").isDefined);
    Assert.Throws<ConfigException>(() => c.getString("a.b.missing"));
    // A present value of the wrong type throws even from opt, and the message names the path and
    // the raw value.
    Assert.Equal("'a.b.s' is not an int: \"x\"", Assert.Throws<ConfigException>(() => c.optInt("a.b.s")).Message);
    // getInt does not accept 1.5.
    Assert.Throws<ConfigException>(() => c.getInt("a.b.f"));
    Assert.Throws<ConfigException>(() => c.getSubConfig("a.b.n"));
    Assert.Throws<ConfigException>(() => c.getSubConfigList("a.b.sl"));
    // Malformed JSON and a root that is an array both throw ConfigException.
    Assert.Throws<ConfigException>(() => Config.parseJson("{"));
    Assert.Throws<ConfigException>(() => Config.parseJson("[]"));
  }
}

public class CarouselTests {
  /// <summary>
  /// Take collects up to n items and stops early when the enumerator ends.
  /// </summary>
  static string Take(System.Collections.Generic.IEnumerator<string> e, int n) {
    var s = "";
    for (var i = 0; i < n && e.MoveNext(); i++) s += e.Current;
    return s;
  }

  [Fact]
  public void GoesRoundEachItemItsCountTimes_FromTheStartPosition() {
    // Counts of 2, 1 and 0 give the cycle a, a, b of length 3, and c never appears.
    var ce = new CarouselEmitter<string>(new[] { F.t("a", 2), F.t("b", 1), F.t("c", 0) });
    Assert.Equal(3, ce.totalCount);
    Assert.Equal("aabaaba", Take(ce.GetEnumerator(), 7));
    // The start position picks a place in that cycle and wraps both ways: 2, 5 and −1 all start at
    // b.
    Assert.Equal("baa", Take(ce.GetEnumerator(2), 3));
    Assert.Equal("baa", Take(ce.GetEnumerator(5), 3));
    Assert.Equal("baa", Take(ce.GetEnumerator(-1), 3));
    // Sixty one-item draws from the random-skip enumerator only ever yield a or b, and both occur.
    Assert.Equal(new[] { "a", "b" }, Enumerable.Range(0, 60).Select(_ => Take(ce.GetRandomSkipEnumerator(), 1)).Distinct().OrderBy(x => x));
    // With a total count of zero the enumerator yields nothing.
    Assert.Equal("", Take(new CarouselEmitter<string>(new[] { F.t("a", 0) }).GetEnumerator(), 1));
  }
}

public class ReactiveTests {
  [Fact]
  public void RxRefTellsItsValueThenChangesOnly_UntilUnsubscribed() {
    var r = RxRef.a(1);
    var seen = F.list<int>();
    // Subscribing delivers the current value at once; setting the same value again pushes nothing.
    var sub = r.subscribe(seen.Add);
    r.value = 1;
    r.value = 2;
    // After unsubscribing, setting 3 is not seen.
    sub.unsubscribe();
    r.value = 3;
    Assert.Equal(new[] { 1, 2 }, seen);
  }

  [Fact]
  public void EveryFrameMappedToChangedValuesPushesOnlyChanges() {
    G.Reset();
    var seen = F.list<bool>();
    // The per-frame flag is false until time passes 0.1 and true after that. changedValues passes
    // only the first value and each change, so 0.3 seconds yield false, then true.
    Observable.everyFrame.map(_ => Time.time > 0.1f).changedValues().subscribe(seen.Add);
    Engine.Run(0.3f);
    Assert.Equal(new[] { false, true }, seen);
  }
}

public class FutureTests {
  [Fact]
  public void FirstCompletionWins_LateListenersRunAtOnce_ListenerErrorsAreLogged() {
    G.Reset();
    var f = new FutureImpl<int>();
    var seen = F.list<int>();
    // The first listener throws. The exception is logged and the next listener still runs.
    f.onSuccess(_ => throw new Exception("listener"));
    f.onSuccess(seen.Add);
    Assert.True(f.tryCompleteSuccess(1));
    // Once the future has completed, the try methods return false, completeSuccess throws
    // IllegalStateException, and the value stays 1.
    Assert.False(f.tryCompleteSuccess(2));
    Assert.False(f.tryCompleteError(new Exception()));
    Assert.Throws<IllegalStateException>(() => f.completeSuccess(3));
    // A listener added after completion runs at once, which gives the second 1.
    f.onSuccess(seen.Add);
    Assert.Equal(new[] { 1, 1 }, seen);
    Assert.Equal(1, f.value.orNull().rightValue.orNull());
    Assert.Contains("Future callback failed: System.Exception: listener", G.log.ToString());
  }

  [Fact]
  public void MapAndFlatMapCarryFailures() {
    var boom = new Exception("boom");
    // An exception thrown inside map becomes the mapped future's failure, and mapping a failed
    // future keeps its exception.
    Assert.Same(boom, Future.successful(1).map<int>(_ => throw boom).value.orNull().leftValue.orNull());
    Assert.Same(boom, Future.failed<int>(boom).map(a => a + 1).value.orNull().leftValue.orNull());
    var later = new FutureImpl<int>();
    // flatMap stays pending until the inner future completes, then yields 1 + 2 = 3.
    var chained = Future.successful(1).flatMap(a => later.map(b => a + b));
    Assert.False(chained.value.isDefined);
    later.completeSuccess(2);
    Assert.Equal(3, chained.value.orNull().rightValue.orNull());
  }
}
