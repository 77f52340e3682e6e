/*
 * Builds the Vungle ad provider from config, or returns none when both interstitial and
 * incentivized use are disabled for it. It initializes the SDK, wires SDK events into a shared
 * playing flag and a pending reward future, and supplies interstitial and incentivized function
 * sets only for the enabled kinds. The playing flag is set when a show starts and cleared when the
 * viewed event arrives, which also completes and clears the pending reward future.
 */
using System;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class VungleAdNet: BaseAdNetworkProvider {
    public VungleAdNet(
      AdNetwork network, IRxVal<bool> videoInterstitialShowing = null, BannerFns bannerFns = null, 
      InterstitialFns interstitialFns = null, IncentivizedFns incentivizedFns = null
    ) : base(network, videoInterstitialShowing, bannerFns, interstitialFns, incentivizedFns) {}
    
    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      var incentivizedEnabled = config.adNetIncentivizedEnabled(a => a.vungleEnabled);
      var interstitialEnabled = config.adNetInterstitialsEnabled(a => a.vungleEnabled);

      if (!incentivizedEnabled && !interstitialEnabled) 
        return F.none<IAdNetworkProvider>();

      var videoInterstitialPlaying = RxRef.a(false);
      // Holds the incentivized future awaiting the viewed event; the event handler and the show
      // function both capture this variable, so each sees the other's replacement.
      var videoWatched = F.none<FutureImpl<bool>>();

      Vungle.init(config.vungle.appId, config.vungle.appId);
      Fn<string, Action<string>> log = prefix => msg => {};
      Fn<string, Action> log0 = prefix => () => {};

      Vungle.onAdStartedEvent += () => {
        videoInterstitialPlaying.value = true;
        log0("onAdStartedEvent");
      };
      Vungle.onAdEndedEvent += log0("onAdEndedEvent");
      Vungle.onAdViewedEvent += (timeWatched, totalDuration) => {
        log("onAdViewedEvent")(string.Format(
          "[watched:{0}] [total duration:{1}]", timeWatched, totalDuration
        ));
        videoInterstitialPlaying.value = false;
        // Completes with true whenever the viewed event fires, regardless of how much of the
        // duration was watched.
        videoWatched.each(f => {
          f.completeSuccess(true);
        });
        videoWatched = F.none<FutureImpl<bool>>();
      };

      var interstitialFns = interstitialEnabled.opt(() => {
        RefreshInterstitialFn refreshInterstitial = () => {};

        ShowInterstitialFn showInterstitial = () => {
          // Returns false without changing the playing flag when no advert is ready.
          if (!Vungle.isAdvertAvailable()) {
            return false;
          }
          videoInterstitialPlaying.value = true;
          Vungle.displayAdvert(config.vungle.displayCloseButton);
          return true;
        };

        return new InterstitialFns(refreshInterstitial, showInterstitial);
      });
      var incentivizedFns = incentivizedEnabled.opt(() => {
        InternalShowIncentivizedFn showIncentivized = () => {
          var f = new FutureImpl<bool>();
          videoInterstitialPlaying.value = true;
          // Stored before display so the viewed event can complete it; a later call replaces any
          // earlier pending future.
          videoWatched = F.some(f);
          Vungle.displayIncentivizedAdvert(false, string.Empty);
          return f;
        };

        return new IncentivizedFns(Vungle.isAdvertAvailable, showIncentivized);
      });

      return F.some<IAdNetworkProvider>(new VungleAdNet(
        AdNetwork.Vungle, videoInterstitialPlaying,
        interstitialFns: interstitialFns.orNull(),
        incentivizedFns: incentivizedFns.orNull()
      ));
    }
  }
}
