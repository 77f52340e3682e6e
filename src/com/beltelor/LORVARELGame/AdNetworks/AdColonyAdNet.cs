/*
 * Builds the AdColony interstitial provider from config, or none when AdColony is not enabled for
 * interstitials. apply configures the SDK with the app version, app id and zone id, subscribes
 * handlers to its availability, reward, start and finish events, and wraps video display as an
 * interstitial.
 */
namespace com.beltelor.LORVARELGame.AdNetworks {
    using com.beltelor.LORVARELLib.Functional;
    using com.beltelor.LORVARELLib.Reactive;
    using Fn = System.Fn<string, System.Action<string>>;
    using A = System.Action;

    internal class AdColonyAdNet : BaseAdNetworkProvider {
        AdColonyAdNet(
            AdNetwork network,
            IRxVal<bool> videoInterstitialShowing = null,
            BannerFns bannerFns = null,
            InterstitialFns interstitialFns = null,
            IncentivizedFns incentivizedFns = null
        ) : base(
            network, videoInterstitialShowing, bannerFns, interstitialFns, incentivizedFns
        ) { }

        public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
            if (!config.adNetInterstitialsEnabled(a => a.adcolonyEnabled)) 
                return F.none<IAdNetworkProvider>();

            AdColony.Configure(
                LORVARELSettings.appVersion, config.adColony.appId, config.adColony.zoneId
            );
            // Curried loggers: a prefix yields a sink for one message; both sinks discard their
            // input, so the handlers below format strings that go nowhere.
            Fn log = prefix => msg => { };
            System.Fn<string, A> log0 = prefix => () => { };
            AdColony.OnAdAvailabilityChange += (available, zoneId) => 
                log("OnAdAvailabilityChange")($"[available:{available}] [zone id:{zoneId}]");
            AdColony.OnV4VCResult += (success, name, amount) => 
                log("OnV4VCResult")($"[success:{success}] [name:{name}] [amount:{amount}]");

            AdColony.OnVideoStarted += () => log0("OnVideoStarted")();
            AdColony.OnVideoFinished += adShown => log("OnVideoFinished")($"[ad shown:{adShown}]");
            var interstitialFns = new InterstitialFns(
                refresh: () => { },
                show: () => {
                    // No readiness check: show always returns true, whether or not a video is
                    // available.
                    AdColony.ShowVideoAd();
                    return true;
                }
            );
            return F.some<IAdNetworkProvider>(
                new AdColonyAdNet(AdNetwork.AdColony, interstitialFns: interstitialFns)
            );
        }
    }
}
