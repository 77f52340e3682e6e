/*
 * Builds the Unity Ads provider when its interstitials or incentivized videos are enabled in the
 * config, and returns none otherwise. It creates a GameObject that carries the UnityAds component,
 * registers static SDK callbacks, and wraps the SDK's show and availability calls into the
 * function sets that the base provider exposes. The video-started and video-completed callbacks
 * drive a shared reactive flag. Completion also settles the single pending incentivized future.
 */
using System;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using UnityEngine;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class ApplifierAdNet : BaseAdNetworkProvider {
    private ApplifierAdNet(
      AdNetwork network, IRxVal<bool> videoInterstitialShowing = null,
      BannerFns bannerFns = null, InterstitialFns interstitialFns = null, 
      IncentivizedFns incentivizedFns = null
    )
    : base(network, videoInterstitialShowing, bannerFns, interstitialFns, incentivizedFns) {      
    }

    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      var incentivized = config.adNetIncentivizedEnabled(_ => _.applifierEnabled);
      var interstitials = config.adNetInterstitialsEnabled(_ => _.applifierEnabled);
      if (!(incentivized || interstitials))
        return F.none<IAdNetworkProvider>();
      
      // Handed to the base class as videoInterstitalShowing. It becomes true when a video starts
      // and false when one completes.
      var videoInterstitialShowing = RxRef.a(false);
      // Holds at most one pending incentivized result. Each incentivized show replaces it, and the
      // completion callback clears it.
      var incentivizedVideoWatched = F.none<FutureImpl<bool>>();
      
      var adNetUnity = new GameObject("Applifier");
      var unityAds = adNetUnity.AddComponent<global::UnityAds>();
      {
        // A single game id from the config serves both iOS and Android.
        unityAds.gameIdForIOS = unityAds.gameIdForAndroid = config.applifier.gameId;
        unityAds.debugModeEnabled = false;
        unityAds.testModeEnabled = false;
        unityAds.AwakeToStartChanged();
      }

      var log = new Act<string>(msg => {});
      
      UnityAds.setShowDelegate(() => {
          log("showed");
      });

      UnityAds.setHideDelegate(() => {
          log("hidden");
      });

      UnityAds.setCampaignsAvailableDelegate(() => {
        log("campaigns available");
      });

      UnityAds.setCampaignsFetchFailedDelegate(() => {
          log("campaigns fetch failed");
      });

      UnityAds.setVideoStartedDelegate(() => {
        log("video started");
        videoInterstitialShowing.value = true;
      });

      // A skipped video completes the pending future with false and a watched one with true.
      // Resetting it to none afterwards keeps a later completion from completing the same future
      // again.
      UnityAds.setVideoCompletedDelegate((rewardItemKey, skipped) => {
        log($"video completed: [rewardItemKey:{rewardItemKey}] [skipped:{skipped}]");
        videoInterstitialShowing.value = false;

        incentivizedVideoWatched.each(_ => _.completeSuccess(!skipped));
        incentivizedVideoWatched = F.none<FutureImpl<bool>>();
      });

      var interstitialNet = interstitials.opt(() => {
        return new InterstitialFns(
          new RefreshInterstitialFn(() => {}),
          new ShowInterstitialFn(() => {
            // Both UnityAds readiness checks must pass. Returning false tells the caller that
            // nothing was shown.
            if (UnityAds.canShowAds() && UnityAds.canShow()) {
              UnityAds.show(config.applifier.zoneId);
              return true;
            }
            else {
              return false;
            }
          })
        );
      });
      
      var incentivizedNet = incentivized.opt(() => {
        return new IncentivizedFns(
          new HasIncentivizedFn(() => UnityAds.canShowAds() && UnityAds.canShow()),
          new InternalShowIncentivizedFn(() => {
            var res = new FutureImpl<bool>();
            // Stored before show is called so that the completion callback can find and complete
            // it.
            incentivizedVideoWatched = res.some();
            UnityAds.show(config.applifier.incZoneId, config.applifier.incRewardKey);
            return res;
          })
        );
      });

      // Banners are passed as null. Disabled interstitial or incentivized sets arrive as null
      // through orNull.
      return new ApplifierAdNet(
        AdNetwork.Applifier, videoInterstitialShowing, null, interstitialNet.orNull(), incentivizedNet.orNull()
      ).some<IAdNetworkProvider>();
    }
  }
}
