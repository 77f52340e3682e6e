/*
 * Drives the game through G from a fresh boot and checks features end to end: the banner showing
 * and hiding per screen, the fallback when ads can't be set up, config-driven GUI placement, a
 * remote setting kept in prefs, music and sound channels, the F12 fly camera, the F10 toggle and a
 * path follower. Each test clicks, presses keys or steps frames, then reads the captured log, the
 * rendered GUI or scene objects. The order of calls inside a test is the scenario itself.
 */
using UnityEngine;
using Xunit;

public class BannerTests {
  [Fact]
  public void BannerShowsExceptOnTheConfiguredScreens() {
    G.Boot("""
      {"game": {"hide-banner-on-screens": ["CarScreen"]},
       "banner": {"type": "bottom", "start-index": 0, "networks": [{"name": "admob", "count": 1}]},
       "admob": {"publisher-id": "p", "banner-id": "b", "interstitial-id": "i"}}
      """);
    // The banner is shown once at boot because the start screen is not in the hide list.
    Assert.Equal(1, G.Logged("AdMob: banner SmartBanner"));
    // Play opens CarScreen, which the config lists, so the banner is destroyed there.
    G.Click("Play");
    Assert.Equal(1, G.Logged("AdMob: banner destroyed"));
    // Select leaves CarScreen for the level screen, so the banner is created again and the show
    // count reaches 2.
    G.Click("Select");
    Assert.Equal(2, G.Logged("AdMob: banner SmartBanner"));
    // Starting level 1 neither shows nor destroys anything, because a screen outside the list
    // keeps the banner that is already up.
    G.Click("1");
    Assert.Equal(2, G.Logged("AdMob: banner SmartBanner"));
    Assert.Equal(1, G.Logged("AdMob: banner destroyed"));
  }

  [Fact]
  public void AdsThatCantBeSetUpLeaveTheGameWithoutAds() {
    // The banner names a network whose own section is absent, so ad setup cannot complete.
    G.Boot("""
      {"banner": {"type": "top", "start-index": 0, "networks": [{"name": "admob", "count": 1}]}, "links": {"rate": "r"}}
      """);
    // The game's ads value ends up as a completed success holding the no-op implementation, not as
    // a failure.
    Assert.IsType<LorvarelAdsNoOpImpl>(com.beltelor.LORVARELGame.LORVARELGame.instance.ads.value.orNull().rightValue.orNull());
    Assert.Contains("Can't set up ads", G.log.ToString());
    // The rest of the config still applies: the rate link opens its URL even with ads disabled.
    G.Click("Rate");
    Assert.Contains("Browser opens r", G.log.ToString());
  }
}

public class LayoutTests {
  static dfControl Find(string name) => Main.root.Find(name);

  [Fact]
  public void ConfiguredGuiPlacesControlsWheneverAScreenShows() {
    // The default config places Play at 300, 380 with a size of 200 by 60, anchored left and
    // bottom.
    G.Boot();
    var play = Find("Play");
    Assert.Equal(new Vector3(300, 380), play.RelativePosition);
    Assert.Equal(new Vector2(200, 60), play.Size);
    Assert.Equal(dfAnchorStyle.Left | dfAnchorStyle.Bottom, play.Anchor);
    // Play is moved away and the start screen is shown again through Play and then Escape. Getting
    // the position back shows that placement is reapplied on every show, not only at load.
    play.RelativePosition = Vector3.zero;
    G.Click("Play");
    G.Key(KeyCode.Escape);
    Assert.Equal(new Vector3(300, 380), play.RelativePosition);
  }

  [Fact]
  public void RightAndBottomWin_AnchorsIgnoreCase_AbsentKeysKeepProperties() {
    G.Boot("""
      {"game": {
        "GUI": [
          {"path": "StartScreen.Nothing", "rect": {"top": 1}},
          {"path": "StartScreen.Play", "rect": {"anchor": "Right|BOTTOM|bogus", "width": 100, "height": 50,
                                              "left": 5, "top": 6, "right": 10, "bottom": 20}},
          {"path": "StartScreen.Rate", "rect": {"top": 7}}],
        "Quit": {"left": 1, "top": 2, "anchor": "centerHorizontal", "visible": false, "zindex": 3}}}
      """);
    // StartScreen.Nothing names no control and is skipped without error. Play is given left,
    // right, top and bottom, and right and bottom win: the expected 690 and 410 equal 800 − 10 −
    // 100 and 480 − 20 − 50, measured from the root's right and bottom edges.
    var play = Find("Play");
    Assert.Equal(new Vector3(690, 410), play.RelativePosition);
    // Anchor names match regardless of case, and the unknown part is dropped.
    Assert.Equal(dfAnchorStyle.Right | dfAnchorStyle.Bottom, play.Anchor);
    // Rate sets only top, so its left, size, anchor and visibility keep their defaults.
    var rate = Find("Rate");
    Assert.Equal(new Vector3(560, 7), rate.RelativePosition);
    Assert.Equal(new Vector2(200, 60), rate.Size);
    Assert.Equal(dfAnchorStyle.Top | dfAnchorStyle.Left, rate.Anchor);
    Assert.True(rate.IsVisible);

    var quit = Find("Back");
    // ConfigPosition reads a top-level key rather than a GUI path entry, and applies left, top,
    // anchor, visible and zindex.
    Helpers.ConfigPosition("Quit", quit);
    Assert.Equal(new Vector3(1, 2), quit.RelativePosition);
    Assert.Equal(dfAnchorStyle.CenterHorizontal, quit.Anchor);
    Assert.Equal(3, quit.zindex);
    Assert.DoesNotContain("Quit", G.Show);
    // A key absent from the config leaves the control untouched.
    Helpers.ConfigPosition("None", rate);
    Assert.Equal(new Vector3(560, 7), rate.RelativePosition);
  }
}

public class RemoteSettingsTests {
  const string Key = "game.too-early-penalty";

  [Fact]
  public void SavedPenaltyAppliesUntilTheLoadedConfigOverridesAndSavesIt() {
    // Reset zeroes the penalty and the pref is written before Start. The empty config has no such
    // key, so the first value seen comes from prefs.
    G.Reset("{}");
    PlayerPrefs.SetFloat(Key, 0.5f);
    G.Start();
    Assert.Equal(0.5f, Settings.tooEarlyPenalty);
    // The default config supplies 0.3, which overrides the pref and is saved back.
    G.Boot(keepPrefs: true);
    Assert.Equal(0.3f, Settings.tooEarlyPenalty);
    // Booting again with an empty config and kept prefs still gives 0.3, the value saved by the
    // previous boot.
    G.Boot("{}", keepPrefs: true);
    Assert.Equal(0.3f, Settings.tooEarlyPenalty);
  }
}

public class SoundTests {
  [Fact]
  public void MusicDoesNotRestartForTheSameTrack_OneShotsPlayWhilePaused_SecondChannelRestartsAfterStop() {
    G.Boot();
    G.Click("Play");
    G.Click("Select");
    // Menu music began at boot and carried on through CarScreen and the level screen, so it is
    // logged once: asking for the same track does not restart it.
    Assert.Equal(1, G.Logged("playing menu \\(looping\\)"));
    // Level 1 switches to its own track.
    G.Click("1");
    Assert.Equal(1, G.Logged("playing music_track2 \\(looping\\)"));

    // With the time scale at zero a one-shot still plays, and playing it does not change the
    // scale.
    Time.timeScale = 0;
    Sounds.PlaySound(Sounds.AUDIO_WIN);
    Assert.Equal(1, G.Logged("playing cheer once at volume 1 \\(game paused\\)"));
    Assert.Equal(0, Time.timeScale);

    // Two requests for the same track on the second channel give one play. After a stop the same
    // track plays again, so the log shows two plays and one stop.
    for (var i = 0; i < 2; i++) Sounds.PlayInBackground2(Sounds.AUDIO_SHORE);
    Sounds.StopBackground2();
    Sounds.PlayInBackground2(Sounds.AUDIO_SHORE);
    Assert.Equal(2, G.Logged("playing shore_sound \\(looping\\)"));
    Assert.Equal(1, G.Logged("stopped shore_sound"));
  }
}

public class DebugCameraTests {
  [Fact]
  public void F12FlyCameraTakesTheMainPose_MovesWithKeysAndWhilePaused_GivesTheViewBack() {
    G.Boot();
    G.Click("Play");
    var main = Camera.main;
    var fly = GameObject.Find("Debug Camera").transform;
    // F12 disables the main camera and enables the fly camera at the main camera's position.
    G.Key(KeyCode.F12);
    Assert.False(main.enabled);
    Assert.True(fly.GetComponent<Camera>().enabled);
    Assert.Equal(main.transform.position, fly.position);

    // The expected sums read as a start at x 0, y 2 and z −6. W and S each move 0.5 in their
    // second, right Control with E moves 0.15 up, Shift with D moves 2.5 on x, and Q moves 0.5
    // down even at time scale zero.
    G.Hold(1, KeyCode.W);
    G.Hold(1, KeyCode.LeftShift, KeyCode.D);
    G.Hold(1, KeyCode.RightControl, KeyCode.E);
    Time.timeScale = 0;
    G.Hold(1, KeyCode.S, KeyCode.Q);
    var p = fly.position;
    Assert.Equal(2.5f, p.x, 3);
    Assert.Equal(2 + 0.15f - 0.5f, p.y, 3);
    Assert.Equal(-6 + 0.5f - 0.5f, p.z, 3);

    // A second F12 hands the view back to the main camera.
    G.Key(KeyCode.F12);
    Assert.True(main.enabled);
    Assert.False(fly.GetComponent<Camera>().enabled);
  }
}

public class ToggleF10Tests {
  [Fact]
  public void F10FlipsTheTargetsActiveFlag() {
    G.Boot();
    // F10 deactivates the fly camera's object, so Find no longer returns it; a second press brings
    // it back.
    G.Key(KeyCode.F10);
    Assert.Null(GameObject.Find("Debug Camera"));
    G.Key(KeyCode.F10);
    Assert.NotNull(GameObject.Find("Debug Camera"));
  }
}

public class PathFollowerTests {
  [Fact]
  public void FollowerStaysOnThePathHorizontallyAndTurnsAlongIt() {
    G.Reset();
    var path = new GameObject("Path").AddComponent<MegaShape>();
    path.splines.Add(new MegaSpline { knots = { Vector3.zero, new Vector3(100, 0, 100) } });
    var go = new GameObject("Follower");
    go.AddComponent<Rigidbody>();
    var follow = go.AddComponent<MegaCharacterFollow>();
    follow.path = path;
    follow.rot = true;
    // One frame lets the follower start before it is moved.
    Engine.Frame();
    go.transform.position = new Vector3(30, 7, 10);
    // From (30, 7, 10) the follower moves to the nearest point on the diagonal spline, (20, 7,
    // 20), since (30 + 10) / 2 = 20. It keeps its height of 7 and turns to face along the spline.
    // Vectors are compared as printed strings, so only the printed digits count.
    Engine.Frame();
    Assert.Equal(new Vector3(20, 7, 20).ToString(), go.transform.position.ToString());
    Assert.Equal(new Vector3(0.71f, 0, 0.71f).ToString(), go.transform.forward.ToString());
    // Moving the path 200 on z moves the result by the same amount, so the spline is placed by the
    // path's transform.
    path.transform.position = new Vector3(0, 0, 200);
    go.transform.position = new Vector3(30, 7, 210);
    Engine.Frame();
    Assert.Equal(new Vector3(20, 7, 220).ToString(), go.transform.position.ToString());
    Assert.Equal(new Vector3(0.71f, 0, 0.71f).ToString(), go.transform.forward.ToString());
    // An extra yaw of 90 degrees turns the forward vector (0.71, 0, 0.71) into (0.71, 0, −0.71).
    follow.rotate = new Vector3(0, 90, 0);
    Engine.Frame();
    Assert.Equal(new Vector3(0.71f, 0, -0.71f).ToString(), go.transform.forward.ToString());
  }
}
