/*
 * Turns a parsed IConfig tree into typed, read-only sections for the links and the three ad kinds.
 * The constructor reads the links and the optional banner, interstitial and incentivized sections
 * at once, so a missing required key or a bad banner type throws ConfigException while this is
 * built. Each ad section builds its AdNetworkEmitter from its own sub-config. The per-network
 * sections are parsed later through section, so their errors surface only when a property is read.
 * The adNet*Enabled helpers fold an optional section into a yes or no answer.
 */
using System;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame {
  /// <summary>
  /// The remote configuration. Members that are not Options are required. The ad sections are read
  /// when this is made; each network's section only when its property is read.
  /// </summary>
  public class LORVARELConfig {
    /// <summary>
    /// Both links are optional, so an absent key gives none rather than an error.
    /// </summary>
    public class Links {
      public readonly Option<string> moreGames, rate;
      public Links(IConfig c) { moreGames = c.optString("links.more-games"); rate = c.optString("links.rate"); }
    }

    /// <summary>"banner": type ("top" or "bottom"), start-index, networks.</summary>
    public class Banner {
      public enum Type { Top, Bottom }
      public readonly AdNetworkEmitter adNetworks;
      public readonly Type type;

      /// <summary>
      /// The emitter is built before the type is read, so if apply throws, that error comes before
      /// any complaint about the type.
      /// </summary>
      public Banner(IConfig c) {
        adNetworks = AdNetworkEmitter.apply(c);
        var t = c.getString("type");
        // Matching ignores case, so "Top" and "BOTTOM" are both accepted, while any other string,
        // such as "left", throws ConfigException naming it.
        type = t.ToLowerInvariant() switch {
          "top" => Type.Top,
          "bottom" => Type.Bottom,
          _ => throw new ConfigException($"Unknown banner type: {t}")
        };
      }
    }

    /// <summary>
    /// "interstitial": start-index, networks, refresh-period, global-cooldown, global-delay (whole
    /// seconds) and optional start-delay, quit-delay, manual and midgame.
    /// </summary>
    public class Interstitials {
      /// <summary>
      /// Once the manual section exists, its cooldown and delay are both required integers.
      /// </summary>
      public class Manual {
        public readonly int cooldown, delay;
        public Manual(IConfig c) { cooldown = c.getInt("cooldown"); delay = c.getInt("delay"); }
      }

      public class Midgame {
        public readonly float periodS, counterMultiplier, maxPeriodS;
        /// <summary>
        /// All three values are required and read with getFloat, so an integer in the JSON is
        /// accepted as well.
        /// </summary>
        public Midgame(IConfig c) {
          periodS = c.getFloat("period-s");
          counterMultiplier = c.getFloat("counter-multiplier");
          maxPeriodS = c.getFloat("max-period-s");
        }
      }

      public readonly AdNetworkEmitter adNetworks;
      public readonly int refreshPeriod, globalCooldown, globalDelay;
      public readonly Option<float> startDelay, quitDelay;
      public readonly Option<Manual> manual;
      public readonly Option<Midgame> midgame;

      /// <summary>
      /// The integer keys must hold whole numbers, so a refresh-period of 30.5 throws, while
      /// start-delay and quit-delay may be fractional.
      /// </summary>
      public Interstitials(IConfig c) {
        adNetworks = AdNetworkEmitter.apply(c);
        refreshPeriod = c.getInt("refresh-period");
        globalCooldown = c.getInt("global-cooldown");
        globalDelay = c.getInt("global-delay");
        startDelay = c.optFloat("start-delay");
        quitDelay = c.optFloat("quit-delay");
        // A manual or midgame object that is present but malformed still throws, because map runs
        // the constructor on it; only an absent key gives none.
        manual = c.optSubConfig("manual").map(m => new Manual(m));
        midgame = c.optSubConfig("midgame").map(m => new Midgame(m));
      }
    }

    /// <summary>"incentivized": start-index, networks.</summary>
    public class Incentivized {
      public readonly AdNetworkEmitter adNetworks;
      public Incentivized(IConfig c) { adNetworks = AdNetworkEmitter.apply(c); }
    }

    public class AdMobConfig {
      public readonly string publisherId, bannerId, interstitialId;
      public AdMobConfig(IConfig c) {
        publisherId = c.getString("publisher-id");
        bannerId = c.getString("banner-id");
        interstitialId = c.getString("interstitial-id");
      }
    }

    public class AdBuddizConfig {
      public readonly string publisherKey;
      public AdBuddizConfig(IConfig c) { publisherKey = c.getString("publisher-key"); }
    }

    public class ChartboostConfig {
      public readonly string appId, appSignature;
      public ChartboostConfig(IConfig c) { appId = c.getString("app-id"); appSignature = c.getString("app-signature"); }
    }

    public class ApplifierConfig {
      public readonly string gameId, zoneId, incZoneId, incRewardKey;
      public ApplifierConfig(IConfig c) {
        gameId = c.getString("game-id");
        zoneId = c.getString("zone-id");
        incZoneId = c.getString("inc-zone-id");
        incRewardKey = c.getString("inc-reward-key");
      }
    }

    public class VungleConfig {
      public readonly string appId;
      public readonly bool displayCloseButton;
      public VungleConfig(IConfig c) { appId = c.getString("app-id"); displayCloseButton = c.getBool("display-close-button"); }
    }

    public class AdColonyConfig {
      public readonly string appId, zoneId;
      public AdColonyConfig(IConfig c) { appId = c.getString("app-id"); zoneId = c.getString("zone-id"); }
    }

    public class InMobiConfig {
      public readonly string appId;
      /// <summary>
      /// bannerAppId may be left out, but bannerRefreshInterval is required.
      /// </summary>
      public readonly Option<string> bannerAppId;
      public readonly int bannerRefreshInterval;
      public InMobiConfig(IConfig c) {
        appId = c.getString("app-id");
        bannerAppId = c.optString("banner-app-id");
        bannerRefreshInterval = c.getInt("banner-refresh-interval");
      }
    }

    public class AppLovinConfig {
      public readonly string sdkKey;
      public AppLovinConfig(IConfig c) { sdkKey = c.getString("sdk-key"); }
    }

    public readonly IConfig underlying;
    public readonly Links links;
    public readonly Option<Banner> banner;
    public readonly Option<Interstitials> interstitials;
    public readonly Option<Incentivized> incentivized;

    public LORVARELConfig(IConfig config) {
      // The tree is kept so that the per-network sections can be read from it later.
      underlying = config;
      links = new Links(config);
      banner = config.optSubConfig("banner").map(c => new Banner(c));
      interstitials = config.optSubConfig("interstitial").map(c => new Interstitials(c));
      incentivized = config.optSubConfig("incentivized").map(c => new Incentivized(c));
    }

    /// <summary>Whether the banner section's networks pass the predicate; false without the section.</summary>
    public bool adNetBannersEnabled(Fn<AdNetworkEmitter, bool> p) => banner.fold(() => false, s => p(s.adNetworks));
    /// <summary>
    /// This works like the banner check: false when the section is absent, otherwise the
    /// predicate's answer for its emitter.
    /// </summary>
    public bool adNetInterstitialsEnabled(Fn<AdNetworkEmitter, bool> p) => interstitials.fold(() => false, s => p(s.adNetworks));
    public bool adNetIncentivizedEnabled(Fn<AdNetworkEmitter, bool> p) => incentivized.fold(() => false, s => p(s.adNetworks));

    // Each network's section ("admob", ...), read on every call; throws when it is missing.
    public AdMobConfig admob => new AdMobConfig(section("admob"));
    /// <summary>
    /// Each read builds a new object, so reading a property in a loop parses its section every
    /// time.
    /// </summary>
    public AdBuddizConfig adBuddiz => new AdBuddizConfig(section("adbuddiz"));
    public ChartboostConfig chartboost => new ChartboostConfig(section("chartboost"));
    public ApplifierConfig applifier => new ApplifierConfig(section("applifier"));
    public VungleConfig vungle => new VungleConfig(section("vungle"));
    public AdColonyConfig adColony => new AdColonyConfig(section("adcolony"));
    public InMobiConfig inMobi => new InMobiConfig(section("inmobi"));
    public AppLovinConfig appLovin => new AppLovinConfig(section("applovin"));

    /// <summary>
    /// getSubConfig throws ConfigException when the named section is missing or is not an object.
    /// </summary>
    IConfig section(string name) => underlying.getSubConfig(name);
  }
}
