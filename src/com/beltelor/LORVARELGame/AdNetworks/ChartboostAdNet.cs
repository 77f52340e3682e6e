/*
 * Builds the Chartboost provider for interstitials and rewarded videos when either is enabled. The
 * factory writes the same app id and signature for iOS, Android and Amazon, creates the Chartboost
 * GameObject, and subscribes logging and state-keeping handlers to the SDK's static events. It
 * then turns off automatic caching and builds function sets that cache on demand. The constructor
 * gates interstitial display on a cached-ad flag kept by SDK events, and it disables the DF-GUI
 * managers while an impression is visible.
 */
using System;
using ChartboostSDK;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using Screen = UnityEngine.Screen;

namespace com.beltelor.LORVARELGame.AdNetworks {
  class ChartboostAdNet : BaseAdNetworkProvider {
    private ChartboostAdNet(
      AdNetwork network, IRxVal<bool> videoInterstitialPlaying,
      BannerFns bannerFns = null,  InterstitialFns interstitialFns = null,
      IncentivizedFns incentivizedFns = null 
    ) : base(network, videoInterstitialPlaying, bannerFns, null, incentivizedFns) {
      // hasInterstitial becomes true when an interstitial is cached, and false after a load
      // failure or a display, so one cached ad permits one show through the wrapper.
      Chartboost.didCacheInterstitial += _ => { hasInterstitial = true; };
      Chartboost.didFailToLoadInterstitial += (_, __) => { hasInterstitial = false; };
      Chartboost.didDisplayInterstitial += _ => { hasInterstitial = false; };

      // The wrapped show returns false without calling the SDK unless an ad is cached. Refresh
      // passes through unchanged.
      this.interstitialFns = F.opt(interstitialFns).map(fns => new InterstitialFns(
        fns.refresh,
        new ShowInterstitialFn(
          () => hasInterstitial && fns.show()
        )
      ));

      chartboostAndroidHandling();
    }

    public static Option<IAdNetworkProvider> apply(LORVARELConfig config) {
      var incentivized = config.adNetIncentivizedEnabled(_ => _.chartboostEnabled);
      var interstitials = config.adNetInterstitialsEnabled(_ => _.chartboostEnabled);
      if (!(incentivized || interstitials))
        return F.none<IAdNetworkProvider>();

      // Both log factories return delegates that do nothing, so the logging subscriptions below
      // produce no output.
      var log = new Fn<string, Action<string>>(prefix => msg => {});
      var log0 = new Fn<string, Action<CBLocation>>(prefix => _ => {});

      {
        CBSettings.Instance.SetIOSAppId(config.chartboost.appId);
        CBSettings.Instance.SetIOSAppSecret(config.chartboost.appSignature);
        
        CBSettings.Instance.SetAndroidAppId(config.chartboost.appId);
        CBSettings.Instance.SetAndroidAppSecret(config.chartboost.appSignature);
        
        CBSettings.Instance.SetAmazonAppId(config.chartboost.appId);
        CBSettings.Instance.SetAmazonAppSecret(config.chartboost.appSignature);
        // Index 1 is chosen when the platform subname is amazon, and 0 otherwise.
        CBSettings.Instance.SetAndroidPlatformIndex(Platform.subname == "amazon" ? 1 : 0);
      }

      var adNetChartboost = new GameObject("Chartboost");
      adNetChartboost.AddComponent<Chartboost>();
      
      var videoInterstitialPlaying = RxRef.a(false);

      Chartboost.WTF();

      // Logging.
      {
        Chartboost.didFailToLoadInterstitial += (_, err) => log("didFailToLoadInterstitialEvent")(err.ToString());
        Chartboost.didDismissInterstitial += log0("didDismissInterstitial");
        Chartboost.didCloseInterstitial += log0("didCloseInterstitial");
        // Pairs with the interstitial show below, which sets the flag to true before displaying.
        Chartboost.didCloseInterstitial += _ => videoInterstitialPlaying.value = false;
        Chartboost.didClickInterstitial += log0("didClickInterstitial");
        Chartboost.didCacheInterstitial += log0("didCacheInterstitial");
        Chartboost.didDisplayInterstitial += log0("didDisplayInterstitial");
        Chartboost.didFailToLoadMoreApps += (_, err) => log("didFailToLoadMoreAppsEvent")(err.ToString());
        Chartboost.didDismissMoreApps += log0("didDismissMoreApps");
        Chartboost.didCloseMoreApps += log0("didCloseMoreApps");
        Chartboost.didClickMoreApps += log0("didClickMoreApps");
        Chartboost.didCacheMoreApps += log0("didCacheMoreApps");
        Chartboost.didDisplayMoreApps += log0("didDisplayMoreApps");
        Chartboost.didFailToRecordClick += (_, err) => log("didFailToRecordClick")(err.ToString());
        Chartboost.didFailToLoadRewardedVideo += (_, err) => log("didFailToLoadRewardedVideo")(err.ToString());
        Chartboost.didDismissRewardedVideo += log0("didDismissRewardedVideo");
        Chartboost.didCloseRewardedVideo += log0("didCloseRewardedVideo");
        Chartboost.didClickRewardedVideo += log0("didClickRewardedVideo");
        Chartboost.didCacheRewardedVideo += log0("didCacheRewardedVideo");
        Chartboost.didCompleteRewardedVideo += (_, __) => log0("didCompleteRewardedVideo");
        Chartboost.didDisplayRewardedVideo += _ => log0("didDisplayRewardedVideo");
        Chartboost.didCacheInPlay += _ => log0("didCacheInPlay");
        Chartboost.didFailToLoadInPlay += (_, err) => log("didFailToLoadInPlay")(err.ToString());
        Chartboost.didPauseClickForConfirmation += () => log("didPauseClickForConfirmation")("");
      }

      // With auto-caching off, ads are cached only by the explicit cacheInterstitial and
      // cacheRewardedVideo calls in the functions and handlers below.
      Chartboost.setAutoCacheAds(false);

      var interstitialNet = interstitials.opt(() => new InterstitialFns(
        new RefreshInterstitialFn(() => {
          // Requests a cache only when none is present, so a refresh with an ad already cached
          // does nothing.
          if (!Chartboost.hasInterstitial(CBLocation.Default))
            Chartboost.cacheInterstitial(CBLocation.Default);
        }),
        new ShowInterstitialFn(() => {
          // No availability check happens here, because the constructor's wrapper supplies the
          // hasInterstitial check before this runs.
          videoInterstitialPlaying.value = true;
          Chartboost.showInterstitial(CBLocation.Default);
          return true;
        })
      ));

      var incentivizedVideoWatched = F.none<FutureImpl<bool>>();
      Chartboost.didCompleteRewardedVideo += (loc, reward) => {
        // A watched video completes the future with true; one dismissed before this completes it
        // with false.
        incentivizedVideoWatched.each(_ => _.completeSuccess(true));
        incentivizedVideoWatched = F.none<FutureImpl<bool>>();
      };

      Chartboost.didDismissRewardedVideo += _ => {
        incentivizedVideoWatched.each(f => f.completeSuccess(false));
        incentivizedVideoWatched = F.none<FutureImpl<bool>>();
        // Each dismissal requests the next rewarded video, since auto-caching is off.
        Chartboost.cacheRewardedVideo(CBLocation.Default);
      };

      var incentivizedNet = incentivized.opt(() => new IncentivizedFns(
        new HasIncentivizedFn(() => {
          // A failed check starts caching and reports false, so a later check can succeed.
          if (Chartboost.hasRewardedVideo(CBLocation.Default)) return true;
          else {
            Chartboost.cacheRewardedVideo(CBLocation.Default);
            return false;
          }
        }),
        new InternalShowIncentivizedFn(() => {
          var res = new FutureImpl<bool>();
          // Replaces any earlier pending future, which is then left uncompleted.
          incentivizedVideoWatched = res.some();
          Chartboost.showRewardedVideo(CBLocation.Default);
          return res;
        })
      ));

      return new ChartboostAdNet(
        AdNetwork.Chartboost, videoInterstitialPlaying, 
        null, interstitialNet.orNull(), incentivizedNet.orNull()
      ).some<IAdNetworkProvider>();
    }

    private bool hasInterstitial;

    /// <summary>
    /// Reads impression visibility every frame but reacts only to changes. On becoming visible, it
    /// takes a snapshot of the current managers and disables them. On becoming hidden, it
    /// re-enables that same list. Because the list starts empty, a first change to hidden touches
    /// nothing.
    /// </summary>
    void chartboostAndroidHandling() {
      var managers = F.list<dfGUIManager>();
      Observable.everyFrame.map(_ => Chartboost.isImpressionVisible()).changedValues().subscribe(visible => {
        if (visible)
          managers = DFGuiUtil.managers;
        foreach (var manager in managers)
          manager.enabled = !visible;
      });
    }
  }
}
