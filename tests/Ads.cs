/*
 * Exercises LorvarelAdsImpl through its banner, interstitial and rewarded calls, and checks how it
 * sets up ad networks and how AdNetworkEmitter picks a starting network. Each test builds the
 * implementation from JSON through the Ad helpers, which call G.Reset before constructing it. The
 * test then makes calls, moves time forward with G.RunTo or the Engine, and compares G.Logged
 * results for SDK messages with expected counts. The helpers join a fixed block of network
 * credentials with the section under test, so a test writes only the part it varies.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Configuration;
using UnityEngine;
using Xunit;

/// <summary>
/// Nets holds credentials for four networks, and Make places the section string after it inside one
/// JSON object. AdMob and AndAppLovin are comma-joined network entries meant to sit inside a
/// networks array.
/// </summary>
static class Ad {
  const string Nets = """
    "admob": {"publisher-id": "pub-1", "banner-id": "B", "interstitial-id": "I"},
    "vungle": {"app-id": "V", "display-close-button": true},
    "inmobi": {"app-id": "M", "banner-refresh-interval": 60},
    "applovin": {"sdk-key": "L"}
    """;
  public const string AdMob = """{"name": "admob", "count": 1}""", AndAppLovin = AdMob + """, {"name": "applovin", "count": 1}""";

  /// <summary>
  /// G.Reset comes ahead of construction because setup done in the constructor already counts, as
  /// the request assertions made right after Interstitials returns show.
  /// </summary>
  public static LorvarelAdsImpl Make(string sections) {
    G.Reset("{}");
    return new LorvarelAdsImpl(new LORVARELConfig(Config.parseJson("{" + Nets + "," + sections + "}")));
  }

  /// <summary>
  /// In the $$ raw string, double braces interpolate and single braces stay literal JSON. The
  /// refresh period defaults to 1 and the global cooldown and delay to 0, so only the timings a
  /// test passes hold ads back.
  /// </summary>
  public static LorvarelAdsImpl Interstitials(string networks, string more, int refresh = 1, int cooldown = 0, int delay = 0) => Make($$"""
    "interstitial": {"start-index": 0, "networks": [{{networks}}], "refresh-period": {{refresh}},
                     "global-cooldown": {{cooldown}}, "global-delay": {{delay}}, {{more}}}
    """);

  /// <summary>
  /// The argument names both networks' show messages, so tests use Shown as one total across AdMob
  /// and AppLovin.
  /// </summary>
  public static int Shown => G.Logged("AdMob: interstitial shown|AppLovin: show interstitial");
}

public class BannerAdTests {
  [Fact]
  public void ShowBannerTriesNetworksUntilOneShows_ResumesAtTheNext_HideBanner() {
    var ads = Ad.Make("""
      "banner": {"type": "bottom", "start-index": 0, "networks": [
        {"name": "vungle", "count": 1}, {"name": "admob", "count": 1}, {"name": "inmobi", "count": 1}]}
      """);
    // Vungle is listed first, yet the first banner comes from AdMob. The second call destroys that
    // banner and moves on to InMobi, and the repeated hideBanner finds nothing more to destroy.
    Assert.True(ads.showBanner());
    Assert.Equal(1, G.Logged("AdMob: banner SmartBanner at BottomCenter \\(ca-app-pub-1/B\\)"));
    Assert.True(ads.showBanner());
    Assert.Equal(1, G.Logged("AdMob: banner destroyed"));
    Assert.Equal(1, G.Logged("InMobi: banner Banner_320x50 at BOTTOM_CENTER, app id M"));
    ads.hideBanner();
    ads.hideBanner();
    Assert.Equal(1, G.Logged("InMobi: banner destroyed"));
  }

  [Theory]
  [InlineData(160, "BANNER", "Banner_320x50")]
  [InlineData(100, "IABBanner", "Leaderboard")]
  public void TopBannerSizeFollowsTheScreenDiagonal(float dpi, string size, string inMobiSize) {
    var ads = Ad.Make("""
      "banner": {"type": "TOP", "start-index": 0, "networks": [{"name": "admob", "count": 1}, {"name": "inmobi", "count": 1}]}
      """);
    // Screen.dpi is static, so the finally block restores 160 for the tests that follow. At 100
    // dpi the same pixel screen is physically larger, and the test expects the bigger banner sizes
    // there.
    Screen.dpi = dpi;
    try {
      ads.showBanner();
      // The second call moves from AdMob to InMobi, so both networks log their size.
      ads.showBanner();
    } finally {
      Screen.dpi = 160;
    }
    Assert.Equal(1, G.Logged($"AdMob: banner {size} at TopCenter"));
    Assert.Equal(1, G.Logged($"InMobi: banner {inMobiSize} at TOP_CENTER"));
  }
}

public class InterstitialTests {
  [Fact]
  public void ManualCooldownAndDelay_StartInterstitialAfterItsDelay_RefreshAsksEveryNetwork() {
    var ads = Ad.Interstitials(Ad.AndAppLovin, """ "start-delay": 3, "manual": {"cooldown": 60, "delay": 10} """, refresh: 5);
    Assert.Equal(1, G.Logged("AdMob: interstitial requested"));
    Assert.Equal(1, G.Logged("AppLovin: preload interstitial"));
    // The start interstitial is accepted at once, but with start-delay 3 it only appears between
    // 2.9 and 3.1 seconds.
    Assert.True(ads.showStartInterstitial());
    Assert.False(ads.showInterstitial());
    G.RunTo(2.9f);
    Assert.Equal(0, Ad.Shown);
    G.RunTo(3.1f);
    Assert.Equal(1, G.Logged("AdMob: interstitial shown"));
    G.RunTo(11.5f);
    Assert.True(ads.showInterstitial());
    Assert.Equal(1, G.Logged("AppLovin: show interstitial"));
    // With refresh 5, each network has been asked three times by 11.5 seconds: once at setup and
    // twice more since.
    Assert.Equal(3, G.Logged("AdMob: interstitial requested"));
    Assert.Equal(3, G.Logged("AppLovin: preload interstitial"));
    // 71.5 is exactly the 60-second manual cooldown after the show at 11.5, and the call is still
    // refused. A second later, the third show goes through.
    G.RunTo(71.5f);
    Assert.False(ads.showInterstitial());
    G.RunTo(72.5f);
    Assert.True(ads.showInterstitial());
    Assert.Equal(3, Ad.Shown);
  }

  [Fact]
  public void ManualCooldownBoundaryIsStrict() {
    var ads = Ad.Interstitials(Ad.AdMob, """ "manual": {"cooldown": 60, "delay": 10} """);
    // With a manual delay of 10, 10.5 is still refused and 11.5 accepted, the same one-second
    // margin the cooldown test above uses at 71.5 and 72.5.
    G.RunTo(10.5f);
    Assert.False(ads.showInterstitial());
    G.RunTo(11.5f);
    Assert.True(ads.showInterstitial());
    Assert.Equal(1, Ad.Shown);
  }

  [Fact]
  public void GlobalDelayAndCooldownHoldBackEveryKind() {
    // The global delay of 5 holds back even the start interstitial, whose own start-delay is 1, so
    // nothing has shown by 4.5. The 30-second global cooldown then keeps later shows back, and the
    // 34.5 and 35.2 checks sit on either side of its end.
    var ads = Ad.Interstitials(Ad.AdMob, """ "start-delay": 1, "quit-delay": 0, "manual": {"cooldown": 0, "delay": 0} """, cooldown: 30, delay: 5);
    ads.showStartInterstitial();
    G.RunTo(4.5f);
    Assert.False(ads.showInterstitial());
    Assert.Equal(0, Ad.Shown);
    G.RunTo(5.5f);
    Assert.True(ads.showQuitInterstitial());
    G.RunTo(20);
    Assert.Equal(1, Ad.Shown);
    Assert.False(ads.showInterstitial());
    foreach (var (t, n) in new[] { (34.5f, 1), (35.2f, 2) }) {
      G.RunTo(t);
      ads.showQuitInterstitial();
      Engine.Frame();
      Assert.Equal(n, Ad.Shown);
    }
  }

  [Fact]
  public void MidgameWaitsGrowToTheCapUntilStopped() {
    var ads = Ad.Interstitials(Ad.AndAppLovin, """ "midgame": {"period-s": 1, "counter-multiplier": 2, "max-period-s": 5} """);
    Assert.True(ads.startMidgameInterstitials());
    Assert.True(ads.startMidgameInterstitials());
    // A period of 1 doubled each time gives waits of 2, then 4, then 8, which is capped to
    // max-period-s 5. Shows therefore land near 2, 6, 11 and 16 seconds, and each one is bracketed
    // by a check 0.1 before and after.
    foreach (var (t, n) in new[] { (1.9f, 0), (2.1f, 1), (5.9f, 1), (6.1f, 2), (10.9f, 2), (11.1f, 3), (15.9f, 3), (16.1f, 4) }) {
      G.RunTo(t);
      Assert.Equal(n, Ad.Shown);
    }
    ads.stopMidgameInterstitials();
    // A restart resumes shows, giving the fifth by 21.5. The final stop must leave none pending,
    // so no sixth show appears by 40.
    Assert.True(ads.startMidgameInterstitials());
    G.RunTo(21.5f);
    Assert.Equal(5, Ad.Shown);
    ads.stopMidgameInterstitials();
    G.RunTo(40);
    Assert.Equal(5, Ad.Shown);
  }
}

public class RewardedTests {
  [Fact]
  public void VideoFromTheFirstNetworkWithOne_FutureCompletesWhenWatched_AudioPausedMeanwhile() {
    var ads = Ad.Make("""
      "incentivized": {"start-index": 0, "networks": [{"name": "admob", "count": 1}, {"name": "vungle", "count": 1}]}
      """);
    // AdMob is listed first but has no video here, so availability reports Vungle.
    Assert.Equal(AdNetwork.Vungle, ads.isIncentivizedAvailable().orNull());
    var watched = ads.showIncentivized().orNull();
    // Audio stays paused and the future stays empty while the video plays. About a second of
    // engine time completes it with Right(true) and unpauses audio.
    Assert.True(AudioListener.pause);
    Assert.False(watched.value.isDefined);
    Engine.Run(1.1f);
    Assert.True(watched.value.orNull().rightValue.orNull());
    Assert.False(AudioListener.pause);
    // Asking AdMob by name gives no future, since it has no video.
    Assert.False(ads.showIncentivized(AdNetwork.AdMob).isDefined);
  }

  [Fact]
  public void ChartboostVideoDismissedBeforeItsEndGivesFalse() {
    var ads = Ad.Make("""
      "chartboost": {"app-id": "C", "app-signature": "S"},
      "incentivized": {"start-index": 0, "networks": [{"name": "chartboost", "count": 1}]}
      """);
    // Chartboost reports no video available, yet showIncentivized still hands back a future.
    Assert.False(ads.isIncentivizedAvailable().isDefined);
    var watched = ads.showIncentivized().orNull();
    // Reflection reads the SDK's private static dismissal handler and calls it as if the video had
    // been closed before its end, so the future holds Right(False).
    var dismissed = typeof(ChartboostSDK.Chartboost).GetField("didDismissRewardedVideo", BindingFlags.NonPublic | BindingFlags.Static);
    ((System.Action<ChartboostSDK.CBLocation>) dismissed.GetValue(null))(ChartboostSDK.CBLocation.Default);
    Assert.Equal("Some(Right(False))", watched.value.ToString());
  }
}

public class AdNetworkSetupTests {
  [Fact]
  public void NetworksAreSetUpOnlyWhenEnabled_WithTheirConfiguredIds() {
    G.Reset("{}");
    var all = new LorvarelAdsImpl(new LORVARELConfig(Config.parseJson(File.ReadAllText(Path.Combine(G.dir, "config.json")))));
    // The full config.json enables every network except RevMob and iAd. Each configured id or key
    // appears in G.log.
    var ids = new[] { "pub-0000000000000000", "ADBUDDIZ-KEY", "CHARTBOOST-APP-ID", "CHARTBOOST-SIGNATURE", "UNITYADS-GAME-ID",
                      "VUNGLE-APP-ID", "ADCOLONY-APP-ID", "ADCOLONY-ZONE-ID", "INMOBI-APP-ID", "APPLOVIN-SDK-KEY" };
    Assert.All(ids, id => Assert.Contains(id, G.log.ToString()));
    var networks = System.Enum.GetValues<AdNetwork>();
    Assert.Equal(networks.Except(new[] { AdNetwork.RevMob, AdNetwork.iAd }), networks.Where(all.networkInitialized));

    // Only the networks named in a section get set up. InMobi is initialized, while RevMob is
    // listed but not initialized. AdMob, Vungle and AppLovin log nothing even though Nets holds
    // their credentials.
    var one = Ad.Make("""
      "banner": {"type": "top", "start-index": 0, "networks": [{"name": "inmobi", "count": 1}, {"name": "revmob", "count": 1}]}
      """);
    Assert.Equal(new[] { AdNetwork.InMobi }, networks.Where(one.networkInitialized));
    Assert.Equal(0, G.Logged("AdMob|Vungle|AppLovin"));
  }

  [Fact]
  public void EmitterStartsAtTheStartIndexOrAtRandom_ListedNetworkWithCountZeroIsEnabled() {
    // Reads the network an emitter starts on, taken as the first item its start index enumerates.
    AdNetwork First(AdNetworkEmitter e) {
      var en = e.startIndex.GetEnumerator(e);
      en.MoveNext();
      return en.Current;
    }
    const string networks = """
      "networks": [{"name": "admob", "count": 1}, {"name": "vungle", "count": 1}, {"name": "inmobi", "count": 0}]}
      """;
    // start-index -1 picks the start at random, and exactly two distinct first networks appear
    // over 50 draws. inmobi with count 0 still counts as enabled, and totalCount is 1 + 1 + 0 = 2.
    var random = AdNetworkEmitter.apply(Config.parseJson("{\"start-index\": -1, " + networks));
    Assert.Equal(2, Enumerable.Range(0, 50).Select(_ => First(random)).Distinct().Count());
    Assert.True(random.inMobiEnabled);
    Assert.False(random.chartboostEnabled);
    Assert.Equal(2, random.totalCount);
    // start-index 1 starts at the second entry, which is Vungle.
    Assert.Equal(AdNetwork.Vungle, First(AdNetworkEmitter.apply(Config.parseJson("{\"start-index\": 1, " + networks))));
  }
}
