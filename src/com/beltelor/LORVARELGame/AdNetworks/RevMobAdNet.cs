/*
 * Defines the RevMob provider, whose constructor tracks interstitial readiness from the received
 * and shown callback streams and wraps the given interstitial functions around that flag. Refresh
 * is skipped while an ad is ready, and show returns false until one is.
 */
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class RevMobAdNet : BaseAdNetworkProvider {
    private RevMobAdNet(
      RevMobCallbacks callbacks, AdNetwork network, BannerFns bannerFns = null,
      InterstitialFns interstitialFns = null
    ) : base(network, bannerFns: bannerFns) {
      callbacks.interstitialReceived.subscribe(_ => { interstitialReady = true; });
      callbacks.interstitialShown.subscribe(_ => { interstitialReady = false; });

      this.interstitialFns = F.opt(interstitialFns).map(fns => new InterstitialFns(
        new RefreshInterstitialFn(() => {
          if (!interstitialReady) fns.refresh();
        }),
        new ShowInterstitialFn(() => interstitialReady && fns.show())
      ));
    }

    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      var banners = config.adNetBannersEnabled(_ => _.revmobEnabled);
      var interstitials = config.adNetInterstitialsEnabled(_ => _.revmobEnabled);
      // Running in the editor also yields no provider.
      if (!(banners || interstitials) || Application.isEditor)
        return F.none<IAdNetworkProvider>();

      return F.none<IAdNetworkProvider>();
    }

    private bool interstitialReady;
  }
}
