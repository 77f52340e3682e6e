/*
 * Builds the AdMob provider from config, covering banners, interstitials or both, and returns none
 * when neither is enabled. apply initialises AdMob with the publisher id, subscribes discarding
 * loggers to its receive and fail events, and builds banner and interstitial functions only for
 * the enabled kinds. Banner size and position come from the two helpers, which map the configured
 * banner type and reject any other type.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
    using System;
    using com.beltelor.LORVARELLib.Functional;
    using com.beltelor.LORVARELLib.Reactive;
    using Fn = System.Fn<string, System.Action<string>>;
    using A = System.Action;

    internal class AdMobAdNet : BaseAdNetworkProvider {
        AdMobAdNet(
            AdNetwork network,
            IRxVal<bool> videoInterstitialShowing = null,
            BannerFns bannerFns = null,
            InterstitialFns interstitialFns = null,
            IncentivizedFns incentivizedFns = null
        ) : base(
            network, videoInterstitialShowing, bannerFns, interstitialFns, incentivizedFns
        ) { }

        public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
            var showBanners = config.adNetBannersEnabled(a => a.admobEnabled);
            var showInterstitials = config.adNetInterstitialsEnabled(a => a.admobEnabled);
            if (!showBanners && !showInterstitials) return F.none<IAdNetworkProvider>();
            var publisherId = config.admob.publisherId;
            // Joins publisher and unit ids: publisherId "pub-1" and id "42" give
            // "ca-app-pub-1/42".
            System.Fn<string, string> fullId = id => $"ca-app-{publisherId}/{id}";
            AdMob.init(publisherId, publisherId);
   
            Fn log = prefix => msg => { };
            System.Fn<string, A> log0 = prefix => () => { };
            var receive = log0("receivedAdEvent");
            var receiveFail = log("failedToReceiveAdEvent");
            var interstitialReceive = log0("interstitialReceivedAdEvent");
            var interstitialReceiveFail = log("interstitialFailedToReceiveAdEvent");
            AdMob.receivedAdEvent += receive;
            AdMob.failedToReceiveAdEvent += receiveFail;
            AdMob.interstitialReceivedAdEvent += interstitialReceive; 
            AdMob.interstitialFailedToReceiveAdEvent += interstitialReceiveFail;

            // opt builds the functions only when the flag is true; orNull below passes null to the
            // base for a disabled kind.
            var bannerFns = showBanners.opt(() => 
                new BannerFns(
                    show: type => {
                        // Ids are read from config on each show, not captured when apply runs.
                        var bannerId = fullId(config.admob.bannerId);
                        var bannerSize = getBannerSize(type);
                        var bannerPosition = getBannerPosition(type);
                        AdMob.createBanner(bannerId, bannerId, bannerSize, bannerPosition);
                        return true;
                    },
                    hide: AdMob.destroyBanner
                )
            );
            // refresh requests a new interstitial, and show displays it only once AdMob reports it
            // ready, returning false otherwise.
            var interstitialFns = showInterstitials.opt(() =>
                new InterstitialFns(
                    refresh: () => {
                        var id = fullId(config.admob.interstitialId);
                        AdMob.requestInterstital(id, id);
                    },
                    show: () => {
                        if (!AdMob.isInterstitalReady()) { return false; }
                        AdMob.displayInterstital();
                        return true;
                    }
                )
            );
            return F.some<IAdNetworkProvider>(
                new AdMobAdNet(
                    AdNetwork.AdMob,
                    bannerFns: bannerFns.orNull(),
                    interstitialFns: interstitialFns.orNull()
                )
            );
        }

        /// <summary>
        /// Top uses IABBanner on tablets and BANNER elsewhere; Bottom always uses SmartBanner; any
        /// other type throws IllegalStateException.
        /// </summary>
        static AdMobBanner getBannerSize(LORVARELConfig.Banner.Type type) {
            if (type == LORVARELConfig.Banner.Type.Top) return isTablet ? AdMobBanner.IABBanner : AdMobBanner.BANNER;
            if (type == LORVARELConfig.Banner.Type.Bottom) return AdMobBanner.SmartBanner;
            throw new IllegalStateException("Unknown banner type: " + type);
        }

        /// <summary>
        /// Same type mapping as getBannerSize: Top to top centre, Bottom to bottom centre, others
        /// throw.
        /// </summary>
        static AdMobLocation getBannerPosition(LORVARELConfig.Banner.Type type) {
            if (type == LORVARELConfig.Banner.Type.Top) return AdMobLocation.TopCenter;
            if (type == LORVARELConfig.Banner.Type.Bottom) return AdMobLocation.BottomCenter;
            throw new IllegalStateException("Unknown banner type: " + type);
        }
    }
}
