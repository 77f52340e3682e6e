/*
 * Sets up every ad network the config enables and picks which network serves each banner,
 * interstitial and incentivized request. The constructor runs setup for each provider first, so
 * the per-network function tables and the chained refresh action are filled before any request or
 * the refresh coroutine can use them. Requests go through tryDifferentNetworks, which advances a
 * shared per-kind network enumerator until one network succeeds. Interstitials are gated by
 * whole-second timestamps. A manual cooldown applies first, then a global cooldown that every
 * successful interstitial resets. Start, quit and midgame interstitials go through the same global
 * gate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;
using F = com.beltelor.LORVARELLib.Functional.F;

public partial class LorvarelAdsImpl : LORVARELAds {
  /// <summary>
  /// Tuple of maximum networks to try per request, banner type, and the enumerator that keeps its
  /// position across requests.
  /// </summary>
  private readonly Option<Tpl<int, LORVARELConfig.Banner.Type, IEnumerator<AdNetwork>>> banner;
  private readonly Option<Tpl<int, IEnumerator<AdNetwork>>> interstitial;
  private readonly Option<Tpl<int, IEnumerator<AdNetwork>>> incentivized;
  private readonly Option<float> atStartInterstialDelay, atQuitInterstitialDelay;
  private readonly Option<int> manualInterstitialCooldown;
  private readonly int globalCooldown;
  private readonly Option<LORVARELConfig.Interstitials.Midgame> midGameInterstitials;

  private bool midGameInterstitialsRunning;
  private int midGameInterstitialsStops;
  private int lastManualInterstitial;
  private int lastInterstitial;
  /// <summary>
  /// Starts as a no-op; setup appends each provider's refresh, so one call refreshes every network
  /// that has interstitials.
  /// </summary>
  private Act refreshInterstitialFn = () => {};
  private readonly HashSet<AdNetwork> initializedNetworks = new HashSet<AdNetwork>();

  /// <summary>
  /// Keyed by network, so each network has at most one entry per table.
  /// </summary>
  private readonly IDictionary<AdNetwork, BannerFns> bannerFns =
    new Dictionary<AdNetwork, BannerFns>();
  private readonly IDictionary<AdNetwork, ShowInterstitialFn> showInterstitialFns = 
    new Dictionary<AdNetwork, ShowInterstitialFn>();
  private readonly IDictionary<AdNetwork, IncentivizedFns> incentivizedFns = 
    new Dictionary<AdNetwork, IncentivizedFns>();

  private Option<AdNetwork> lastBannerNetwork = F.none<AdNetwork>();

  public LorvarelAdsImpl(LORVARELConfig config) {
    AdMobAdNet.apply(config).each(setup);
    AdBuddizAdNet.apply(config).each(setup);
    ChartboostAdNet.apply(config).each(setup);
    RevMobAdNet.apply(config).each(setup);
    ApplifierAdNet.apply(config).each(setup);
    VungleAdNet.apply(config).each(setup);
    AdColonyAdNet.apply(config).each(setup);
    InMobiAdNet.apply(config).each(setup);
    AppLovinAdNet.apply(config).each(setup);
    // The banner enumerator starts at the configured startIndex, while interstitial and
    // incentivized use the default enumerator.
    banner = config.banner.map(cfg => F.t(
      cfg.adNetworks.totalCount, cfg.type, cfg.adNetworks.startIndex.GetEnumerator(cfg.adNetworks)
    ));
    interstitial = config.interstitials.map(cfg => {
      // The refresh runs immediately and then every refreshPeriod seconds, for as long as the
      // coroutine lives.
      ASync.StartCoroutine(refreshInterstitials(cfg.refreshPeriod));
      return F.t(cfg.adNetworks.totalCount, cfg.adNetworks.GetEnumerator());
    });
    incentivized = config.incentivized.map(cfg => F.t(
      cfg.adNetworks.totalCount, cfg.adNetworks.GetEnumerator()
    ));
    
    atStartInterstialDelay = config.interstitials.flatMap(a => a.startDelay);
    atQuitInterstitialDelay = config.interstitials.flatMap(a => a.quitDelay);

    var manualInterstitialConfigOpt = config.interstitials.flatMap(a => a.manual);
    // Back-dated like lastInterstitial: cooldown 60 and delay 10 give -50, so nextShow is 10 and
    // the first manual show needs a time above 10 s.
    lastManualInterstitial = manualInterstitialConfigOpt.map(a => 0 - a.cooldown + a.delay).getOrElse(() => int.MinValue);
    manualInterstitialCooldown = manualInterstitialConfigOpt.map(a => a.cooldown);

    midGameInterstitials = config.interstitials.flatMap(a => a.midgame);
    // Back-date the last interstitial so the global cooldown first expires at globalDelay: with
    // globalCooldown 30 and globalDelay 20 this starts at -10, giving a next global show at 20.
    lastInterstitial = config.interstitials.map(a => 0 - a.globalCooldown + a.globalDelay).getOrElse(() => int.MinValue);
    globalCooldown = config.interstitials.map(a => a.globalCooldown).getOrElse(() => 0);
  }

  public bool networkInitialized(AdNetwork network) { return initializedNetworks.Contains(network); }

  private void setup(IAdNetworkProvider provider) {
    // A network without banner, interstitial or incentivized functions simply gets no entry in
    // that table.
    provider.bannerFns.each(t => bannerFns[provider.network] = t);
    provider.interstitialFns.each(t => {
      refreshInterstitialFn = refreshInterstitialFn.andThen(() => t.refresh());
      showInterstitialFns[provider.network] = t.show;
    });
    provider.incentivizedFns.each(t => incentivizedFns[provider.network] = t);
    // Audio is paused while any network reports a video interstitial on screen.
    provider.videoInterstitalShowing.subscribe(showing => AudioListener.pause = showing);
    LORVARELGame.instance.analytics.Event("ad-network", "init", AdNetworkNames.name(provider.network));
    initializedNetworks.Add(provider.network);
  }

  /// <summary>
  /// The result says whether banners are configured, not whether a network actually showed one.
  /// </summary>
  public bool showBanner() {
    hideBanner();
    return banner.tap(t => {
      // The network that showed the banner, or none, is stored in lastBannerNetwork.
      lastBannerNetwork = tryDifferentNetworks(t._1, t._3, "banner",
        network => bannerFns.get(network).fold(
          () => false, bfns => bfns.show(t._2)
        )
      );
    }).isDefined;
  }

  private IEnumerator refreshInterstitials(int period) {
    var wait = new WaitForSeconds(period);
    while (true) {
      refreshInterstitialFn();
      yield return wait;
    }
  }

  /// <summary>
  /// Checking availability advances the shared incentivized enumerator, so repeated calls may
  /// report different networks.
  /// </summary>
  public Option<AdNetwork> isIncentivizedAvailable() {
    Option<AdNetwork> found = F.none<AdNetwork>();
    incentivized.each(t => found = tryDifferentNetworks(t._1, t._2, "incentivized",
      network => incentivizedFns.get(network).fold(
        () => false, incFns => incFns.check()
      )
    ));
    return found;
  }

  public Option<Future<bool>> showIncentivized() {
    return isIncentivizedAvailable().flatMap(showIncentivized);
  }

  public Option<Future<bool>> showIncentivized(AdNetwork network) {
    return incentivizedFns.get(network).flatMap(_ => _.show());
  }

  public bool showInterstitial() {
    return manualInterstitialCooldown.fold(
      () => false,
      cooldown => {
        int timeS = (int) Time.time;
        int nextShow = lastManualInterstitial + cooldown;
        // The comparison is strict. With lastManualInterstitial 100 and cooldown 30, a call at 130
        // s is refused and one at 131 s passes.
        if (timeS > nextShow) {
          // The manual timestamp is taken before the global check, so a call refused by the global
          // cooldown still starts a new manual cooldown.
          lastManualInterstitial = timeS;
          return showInterstitialImpl();
        }
        else return false;
      });
  }

  private bool showInterstitialImpl() {
    int nextGlobalShow = lastInterstitial + globalCooldown;
    int curTimeS = (int) Time.time;
    if (curTimeS < nextGlobalShow) {
        return false;
    }

    // Returns whether interstitials are configured. Only a successful show moves lastInterstitial
    // forward.
    return interstitial.tap(t => {
      tryDifferentNetworks(t._1, t._2, "interstitial",
                           network => showInterstitialFns.get(network).fold(
                             () => false, f => {
                                            var success = f();
                                            if (success) lastInterstitial = (int) Time.time;
                                            return success;
                             }));
    }).isDefined;
  }

  /// <summary>
  /// Tries at most maxTries networks, resuming the enumerator where the previous request left it.
  /// With maxTries 3, a failure and then a success use 2 tries and return the second network. An
  /// exhausted enumerator ends the loop early with none.
  /// </summary>
  private Option<AdNetwork> tryDifferentNetworks(int maxTries, IEnumerator<AdNetwork> networks, 
                                                 string purpose, Fn<AdNetwork, bool> tryFn) {
    Option<AdNetwork> shown = F.none<AdNetwork>();
    var tries = 0;
    while (shown.isEmpty && tries < maxTries && networks.MoveNext()) {
      tries++;
      var network = networks.Current;
      var success = tryFn(network);
      if(success) shown = F.some(network); // cant do this in one line, b/c compiler
      // The analytics event is sent only for the network that succeeded.
      if (shown.isDefined) {
        LORVARELGame.instance.analytics.Event(
          "ad-" + purpose, "show", 
          AdNetworkNames.name(network)
        );
      }
    }
    return shown;
  }

  public bool showStartInterstitial() {
    atStartInterstialDelay.each(delay => {
      // The delayed show still passes through the global cooldown, and the return value only says
      // one was scheduled.
      ASync.WithDelay(delay, () => { showInterstitialImpl(); });
    });
    return atStartInterstialDelay.isDefined;
  }

  public bool showQuitInterstitial() {
    atQuitInterstitialDelay.each(delay => {
      ASync.WithDelay(delay, () => { showInterstitialImpl(); });
    });
    return atQuitInterstitialDelay.isDefined;
  }

  public bool startMidgameInterstitials() {
    // Already running counts as success, so a second coroutine is never started.
    if(midGameInterstitialsRunning) return true;
    midGameInterstitials.each(mg => {
      ASync.StartCoroutine(midgameInterstitialsEnumerator(mg));
    });
    return midGameInterstitials.isDefined;
  }

  /// <summary>
  /// Bumping the stop counter ends any coroutine that captured the old value.
  /// </summary>
  public void stopMidgameInterstitials() { midGameInterstitialsRunning = false; midGameInterstitialsStops++; }

  private IEnumerator midgameInterstitialsEnumerator(LORVARELConfig.Interstitials.Midgame mg) {
    float counter = 1;
    // A stop ends this loop even if a later start sets the flag again before it wakes.
    var stops = midGameInterstitialsStops;

    midGameInterstitialsRunning = true;
    while (midGameInterstitialsRunning && stops == midGameInterstitialsStops) {
      // The wait grows with each attempt up to maxPeriodS. With periodS 30, multiplier 1.5 and max
      // 120, the waits are 45, 90, 120 and then 120.
      float wait = Math.Min(mg.periodS * counter * mg.counterMultiplier, mg.maxPeriodS);
      yield return new WaitForSeconds(wait);
      // Rechecked after the wait so a stop during the sleep prevents the show.
      if (midGameInterstitialsRunning && stops == midGameInterstitialsStops) {
        showInterstitialImpl();
        counter += 1;
      }
    }
  }
}
