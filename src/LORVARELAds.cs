using com.beltelor.LORVARELGame.AdNetworks;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;

/// <summary>The game's ads: banners, interstitials and rewarded (incentivized) videos.</summary>
public interface LORVARELAds {
  bool showStartInterstitial();
  bool showQuitInterstitial();
  bool startMidgameInterstitials();
  void stopMidgameInterstitials();
  bool showInterstitial();
  /// <summary>A network with a rewarded video ready.</summary>
  Option<AdNetwork> isIncentivizedAvailable();
  /// <summary>The future completes with whether the video was watched.</summary>
  Option<Future<bool>> showIncentivized();
  Option<Future<bool>> showIncentivized(AdNetwork network);
  bool showBanner();
  void hideBanner();
  bool networkInitialized(AdNetwork network);
}
