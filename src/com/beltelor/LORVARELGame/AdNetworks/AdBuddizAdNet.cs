/*
 * Builds the AdBuddiz interstitial provider from config, or none when AdBuddiz is not enabled for
 * interstitials. Setup runs once inside apply: log level, publisher keys, ad caching, then an
 * interstitial-only provider with no banners or incentivized ads.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
    using com.beltelor.LORVARELLib.Functional;
    using com.beltelor.LORVARELLib.Reactive;

    internal class AdBuddizAdNet : BaseAdNetworkProvider {
        AdBuddizAdNet(
            AdNetwork network,
            IRxVal<bool> videoInterstitialShowing = null,
            BannerFns bannerFns = null,
            InterstitialFns interstitialFns = null,
            IncentivizedFns incentivizedFns = null
        ) : base(
            network, videoInterstitialShowing, bannerFns, interstitialFns, incentivizedFns
        ) { }

        public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
            if (!config.adNetInterstitialsEnabled(a => a.adbuddizEnabled)) return F.none<IAdNetworkProvider>();
            AdBuddizBinding.SetLogLevel(AdBuddizBinding.ABLogLevel.Info);
            // One publisher key from config is set for both Android and iOS.
            AdBuddizBinding.SetAndroidPublisherKey(config.adBuddiz.publisherKey);
            AdBuddizBinding.SetIOSPublisherKey(config.adBuddiz.publisherKey);
            AdBuddizBinding.CacheAds();
            var interstitialFns = new InterstitialFns(
                refresh: () => { },
                show: () => {
                    // Reports false without showing anything when no ad is cached; refresh does
                    // nothing here.
                    if (!AdBuddizBinding.IsReadyToShowAd()) return false;
                    AdBuddizBinding.ShowAd();
                    return true;
                }
            );
            return F.some<IAdNetworkProvider>(
                new AdBuddizAdNet(AdNetwork.AdBuddiz, interstitialFns: interstitialFns)
            );
        }
    }
}
