/*
 * Builds the AppLovin provider for banners and interstitials, returning none when neither is
 * enabled or when running in the Unity editor. apply sets the SDK key, initialises the SDK, and
 * creates a callback GameObject before building the functions, so the listener is registered
 * before any ad is shown. Banner placement comes from getBannerPosition.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
    using Assets.Vendor.LORVARELGame.AdNetworks;
    using com.beltelor.LORVARELLib.Functional;
    using com.beltelor.LORVARELLib.Reactive;
    using UnityEngine;

    internal class AppLovinAdNet : BaseAdNetworkProvider {
        struct BannerPosition {
            /// <summary>
            /// Horizontal and vertical values passed unchanged to setAdPosition.
            /// </summary>
            public readonly float horizontal, vertical;

            public BannerPosition(float horizontal, float vertical) {
                this.horizontal = horizontal;
                this.vertical = vertical;
            }

            public override string ToString() => $"BannerPosition[horizontal: {horizontal}, vertical: {vertical}]";
        }

        AppLovinAdNet(
            AdNetwork network,
            IRxVal<bool> videoInterstitialShowing = null,
            BannerFns bannerFns = null,
            InterstitialFns interstitialFns = null,
            IncentivizedFns incentivizedFns = null
        ) : base(
            network, videoInterstitialShowing, bannerFns, interstitialFns, incentivizedFns
        ) {}

        /// <summary>
        /// Shared selector for both the banner and interstitial checks in apply.
        /// </summary>
        private static bool adNetworkEnabled(AdNetworkEmitter e) => e.appLovinEnabled;
        
        public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
            var showBanners = config.adNetBannersEnabled(adNetworkEnabled);
            var showInterstitials = config.adNetInterstitialsEnabled(adNetworkEnabled);
            if ((!showBanners && !showInterstitials) || Application.isEditor) return F.none<IAdNetworkProvider>();
            var appLoving = AppLovin.getDefaultPlugin();
            appLoving.setSdkKey(config.appLovin.sdkKey);
            appLoving.initializeSdk();

            // We need to create game object for the callbacks 
            var callbackObject = new GameObject("applovin callbacks");
            callbackObject.AddComponent<AppLovinCallbacks>();
            // The listener is registered by the object's name rather than by reference, so it
            // relies on the object created just above.
            appLoving.setAdListener(callbackObject.name);

            var bannerFns = showBanners.opt(() => 
                new BannerFns(
                    show: type => {
                        var bannerPosition = getBannerPosition(type);
                        // Position is set before each showAd, so the banner type in effect is the
                        // one passed to this call.
                        appLoving.setAdPosition(bannerPosition.horizontal, bannerPosition.vertical);
                        appLoving.showAd();
                        return true;
                    },
                    hide: appLoving.hideAd
                )
            );
            var interstitialFns = showInterstitials.opt(() =>
                new InterstitialFns(
                    refresh: appLoving.preloadInterstitial,
                    show: () => {
                        if (!appLoving.hasPreloadedInterstitial()) return false;
                        appLoving.showInterstitial();
                        return true;
                    }
                )
            );
            return F.some<IAdNetworkProvider>(
                new AppLovinAdNet(AdNetwork.AppLovin, null, bannerFns.orNull(), interstitialFns.orNull(), null) 
            );
        }

        /// <summary>
        /// Top and Bottom share the horizontal value and differ only in vertical; other types throw
        /// IllegalStateException.
        /// </summary>
        static BannerPosition getBannerPosition(LORVARELConfig.Banner.Type type) {
            if (type == LORVARELConfig.Banner.Type.Top) return new BannerPosition(-10000f, -40000f);
            if (type == LORVARELConfig.Banner.Type.Bottom) return new BannerPosition(-10000f, -50000f);
            throw new IllegalStateException("Unknown banner type: " + type);
        }
    }
}
