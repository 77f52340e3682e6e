using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public enum AdNetwork { AdMob, AdBuddiz, Chartboost, RevMob, Applifier, Vungle, AdColony, iAd, InMobi, AppLovin }

  /// <summary>One ad network set up from the configuration, with the ad kinds it offers.</summary>
  public interface IAdNetworkProvider {
    AdNetwork network { get; }
    Option<BannerFns> bannerFns { get; }
    Option<InterstitialFns> interstitialFns { get; }
    Option<IncentivizedFns> incentivizedFns { get; }
    /// <summary>True while the network's video ad is on screen.</summary>
    IRxVal<bool> videoInterstitalShowing { get; }
  }

  /// <summary>True when a banner was shown.</summary>
  public delegate bool ShowBannerFn(LORVARELConfig.Banner.Type type);
  public delegate void HideBannerFn();
  /// <summary>Asks the network to load a new interstitial.</summary>
  public delegate void RefreshInterstitialFn();
  /// <summary>True when an interstitial was shown.</summary>
  public delegate bool ShowInterstitialFn();
  public delegate bool HasIncentivizedFn();
  /// <summary>The future completes with whether the video was watched.</summary>
  public delegate Future<bool> InternalShowIncentivizedFn();
  /// <summary>None when no video is available.</summary>
  public delegate Option<Future<bool>> ShowIncentivizedFn();
}
