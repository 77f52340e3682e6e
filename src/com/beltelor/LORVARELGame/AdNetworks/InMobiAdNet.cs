/*
 * Builds the InMobi provider for banners and interstitials when either is enabled. The factory
 * subscribes the base class loggers to the Android manager's events and initializes the SDK with
 * the app id. It then builds banner functions that create and destroy a banner, and interstitial
 * functions that load one and show it only when the SDK reports it ready. The provider gets no
 * video flag, so the base class supplies its own.
 */
using System.Collections.Generic;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class InMobiAdNet : BaseAdNetworkProvider {
    private const string NET_NAME = "InMobi";

    private InMobiAdNet(
      AdNetwork network, IRxVal<bool> videoInterstitialShowing = null,
      BannerFns bannerFns = null, InterstitialFns interstitialFns = null,
      IncentivizedFns incentivizedFns = null
    ) : base(network, videoInterstitialShowing, bannerFns, interstitialFns, incentivizedFns) {}

    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      // Incentivized settings are not read here, and only banner and interstitial sets are built.
      var banners = config.adNetBannersEnabled(_ => _.inMobiEnabled);
      var interstitials = config.adNetInterstitialsEnabled(_ => _.inMobiEnabled);
      if (!(banners || interstitials)) 
        return F.none<IAdNetworkProvider>();
      
      {
        // Logging.
        InMobiAndroidManager.onBannerInteractionEvent += logger<Dictionary<string, object>>(NET_NAME, "onBannerInteractionEvent");
        // These handlers come from the base class loggers, which discard whatever they receive.
        InMobiAndroidManager.onBannerRequestFailedEvent += logger<IMErrorCode>(NET_NAME, "onBannerRequestFailedEvent");
        InMobiAndroidManager.onBannerRequestSucceededEvent += logger0(NET_NAME, "onBannerRequestSucceededEvent");
        InMobiAndroidManager.onDismissBannerScreenEvent += logger0(NET_NAME, "onDismissBannerScreenEvent");
        InMobiAndroidManager.onDismissInterstitialScreenEvent += logger0(NET_NAME, "onDismissInterstitialScreenEvent");
        InMobiAndroidManager.onInterstitialFailedEvent += logger<IMErrorCode>(NET_NAME, "onInterstitialFailedEvent");
        InMobiAndroidManager.onInterstitialInteractionEvent += logger<Dictionary<string, object>>(NET_NAME, "onInterstitialInteractionEvent");
        InMobiAndroidManager.onInterstitialLoadedEvent += logger0(NET_NAME, "onInterstitialLoadedEvent");
        InMobiAndroidManager.onLeaveApplicationEvent += logger0(NET_NAME, "onLeaveApplicationEvent");
        InMobiAndroidManager.onShowBannerScreenEvent += logger0(NET_NAME, "onShowBannerScreenEvent");
        InMobiAndroidManager.onShowInterstitialScreenEvent += logger0(NET_NAME, "onShowInterstitialScreenEvent");
      }

      // Runs before the function sets exist, so any later banner or interstitial call comes after
      // initialization.
      InMobiAndroid.initialize(config.inMobi.appId);

      var banner = banners.opt(() => new BannerFns(
        new ShowBannerFn(type => {
          var size = getBannerSize();
          var position = getBannerPosition(type);
          // Uses the separate banner app id when one is configured, and falls back to the main app
          // id otherwise.
          var appId = config.inMobi.bannerAppId.getOrElse(config.inMobi.appId);
          InMobiAndroid.createBanner(position, appId, size, config.inMobi.bannerRefreshInterval);
          return true;
        }),
        new HideBannerFn(InMobiAndroid.destroyBanner)
      ));

      var interstitial = interstitials.opt(() => new InterstitialFns(
        new RefreshInterstitialFn(() => InMobiAndroid.loadInterstitial(config.inMobi.appId)),
        new ShowInterstitialFn(() => {
          var state = InMobiAndroid.getInterstitialState();
          // The comparison ignores case, so READY or Ready also match. Any other state returns
          // false without showing.
          if (state.ToLower() == "ready") {
            InMobiAndroid.showInterstitial();
            return true;
          }
          else return false;
        })
      ));

      return new InMobiAdNet(
        AdNetwork.InMobi, null, banner.orNull(), 
        interstitial.orNull()
      ).some<IAdNetworkProvider>();
    }

    static InMobiAdSize getBannerSize() {
      // Tablets use the leaderboard size and phones the 320x50 banner.
      return isTablet ? InMobiAdSize.Leaderboard : InMobiAdSize.Banner_320x50;
    }

    /// <summary>
    /// Maps Top and Bottom to centered positions. Any other type throws IllegalStateException,
    /// which propagates out of the banner show function.
    /// </summary>
    static InMobiAdPosition getBannerPosition(LORVARELConfig.Banner.Type type) {
         if (type == LORVARELConfig.Banner.Type.Top) return InMobiAdPosition.TOP_CENTER;
    else if (type == LORVARELConfig.Banner.Type.Bottom) return InMobiAdPosition.BOTTOM_CENTER;
    else throw new IllegalStateException($"Unknown banner type: {type}");
    }
  }
}
