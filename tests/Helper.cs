/*
 * G is the harness every test uses. Reset rebuilds the world, prefs, statics and game; Start runs
 * the boot level; the other methods click, press keys, step frames and read the captured log and
 * the rendered GUI. Tests share these statics, so parallel runs are turned off for the assembly.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Game = com.beltelor.LORVARELGame.LORVARELGame;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class G {
  public static readonly string dir = AppContext.BaseDirectory;
  public static StringWriter log;
  const BindingFlags PS = BindingFlags.NonPublic | BindingFlags.Static;

  /// <summary>Empty world, fresh prefs (unless kept), statics cleared, a new game loading config (default, or this JSON).</summary>
  public static void Reset(string config = null, bool keepPrefs = false) {
    Engine.Reset();
    // Both background channels get an empty track between two resets, so a later request for the
    // same track is not treated as already playing.
    Sounds.PlayInBackground("");
    Sounds.PlayInBackground2("");
    Engine.Reset();
    var prefs = Path.Combine(dir, "test-prefs.json");
    // Prefs live in a file, and deleting it unless asked to keep it gives each test empty prefs.
    if (!keepPrefs) File.Delete(prefs);
    PlayerPrefs.UseFile(prefs);
    IAP.TestOnly_nextPurchaseSucceeds = false;
    IAP.TestOnly_owned.Clear();
    Main.selectedCarId = 0;
    Settings.tooEarlyPenalty = 0;
    AudioListener.pause = false;
    // The private static banner flag is cleared through reflection.
    typeof(Views.BaseScreen).GetField("bannerIsShowing", PS).SetValue(null, false);
    // Every static delegate field of these SDK types is nulled, so handlers left by earlier games
    // are not called.
    foreach (var t in new[] { typeof(GoogleIABManager), typeof(ChartboostSDK.Chartboost), typeof(Vungle),
               typeof(AdColony), typeof(AdMob), typeof(InMobiAndroidManager) })
      foreach (var f in t.GetFields(PS))
        if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
    // A null config uses the shipped config.json. Otherwise the JSON is written to its own file
    // and loaded from that file URL.
    var file = Path.Combine(dir, config == null ? "config.json" : "test-config.json");
    if (config != null) File.WriteAllText(file, config);
    com.beltelor.LORVARELGame.LORVARELSettings.configUrl = "file://" + file;
    new Game();
    // The log is replaced after the game is built, so it holds only output from what follows.
    Console.SetOut(log = new StringWriter());
  }

  /// <summary>As the example program starts: the Boot level and two frames.</summary>
  public static void Start() {
    Application.LoadLevel("Boot");
    Engine.Frame();
    Engine.Frame();
  }

  public static void Boot(string config = null, bool keepPrefs = false) {
    Reset(config, keepPrefs);
    Start();
  }

  public static string Show => dfGUIManager.Render();
  /// <summary>
  /// The count uses a regular expression, so callers must escape parentheses.
  /// </summary>
  public static int Logged(string pattern) => Regex.Matches(log.ToString(), pattern).Count;

  public static void Click(string path) {
    // A click that finds no control fails the test; one frame then lets the click take effect.
    Assert.True(dfGUIManager.Click(path), path);
    Engine.Frame();
  }

  public static void Key(params KeyCode[] keys) => Hold(0, keys);

  /// <summary>Keys held for the given seconds (at least one frame), then released.</summary>
  public static void Hold(float seconds, params KeyCode[] keys) {
    // The keys are down for one frame and then for the rest of the time. Key passes zero seconds,
    // which makes a single-frame press.
    foreach (var k in keys) Engine.Press(k);
    Engine.Frame();
    Engine.Run(seconds - Engine.FRAME);
    foreach (var k in keys) Engine.Release(k);
    Engine.Frame();
  }

  public static void Until(Func<bool> done, float seconds = 60) {
    for (var i = 0; !done(); i++) {
      // Each second of the limit allows 30 frames before the wait fails.
      Assert.True(i < seconds * 30, "timed out");
      Engine.Frame();
    }
  }

  public static void RunTo(float time) => Engine.Run(time - Time.time);

  /// <summary>Start screen, Play, Select: the level choice.</summary>
  public static void ToLevels(string config = null) {
    Boot(config);
    Click("Play");
    Click("Select");
  }
}
