/*
 * Implements the ads interface with no ad network behind it: every show, start and initialization
 * query returns false, stop and hide calls do nothing, and the incentivized calls return an empty
 * option.
 */
using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Concurrent;
using UnityEngine;
using com.beltelor.LORVARELLib.Functional;

public class LorvarelAdsNoOpImpl : LORVARELAds {
  public bool showStartInterstitial() { return false; }
  public bool showQuitInterstitial() { return false; }
  public bool startMidgameInterstitials() { return false; }
  public void stopMidgameInterstitials() {}
  public bool showInterstitial() { return false; }
  /// <summary>
  /// An empty option here means no network can serve a rewarded ad.
  /// </summary>
  public Option<AdNetwork> isIncentivizedAvailable() { return F.none<AdNetwork>(); }
  public Option<Future<bool>> showIncentivized() { return F.none<Future<bool>>(); }
  public Option<Future<bool>> showIncentivized(AdNetwork network) { return F.none<Future<bool>>(); }
  public bool showBanner() { return false; }
  public void hideBanner() {}
  public bool networkInitialized(AdNetwork network) { return false; }
}
