/*
 * Holds the per-network function sets that ad providers expose, together with the shared base
 * class each provider extends. Providers build BannerFns, InterstitialFns and IncentivizedFns from
 * their SDK calls and hand them to the constructor, which stores each one as an Option. When no
 * video-showing flag is given, the constructor falls back to a fresh flag set to false. A
 * screen-size helper and logger factories are offered to subclasses.
 */
using System;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Collection;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Reactive;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using Random = UnityEngine.Random;
using Screen = UnityEngine.Screen;

namespace com.beltelor.LORVARELGame.AdNetworks {
  public class BannerFns {
    public readonly ShowBannerFn show;
    public readonly HideBannerFn hide;

    public BannerFns(ShowBannerFn show, HideBannerFn hide) {
      this.show = show;
      this.hide = hide;
    }
  }

  public class InterstitialFns {
    public readonly RefreshInterstitialFn refresh;
    public readonly ShowInterstitialFn show;

    public InterstitialFns(RefreshInterstitialFn refresh, ShowInterstitialFn show) {
      this.refresh = refresh;
      this.show = show;
    }
  }

  /// <summary>
  /// Pairs an availability check with a show function that runs only when the check passes.
  /// </summary>
  public class IncentivizedFns {
    public readonly ShowIncentivizedFn show;
    public readonly HasIncentivizedFn check;

    internal IncentivizedFns(HasIncentivizedFn check, InternalShowIncentivizedFn show) {
      this.check = check;
      // Inside the lambda, show is the constructor parameter, not the field. The public show calls
      // check first and wraps the internal result with opt, so a false check returns without
      // touching the SDK.
      this.show = () => check().opt(() => show());
    }
  }

  abstract class BaseAdNetworkProvider : IAdNetworkProvider {
    protected BaseAdNetworkProvider(
      AdNetwork network, IRxVal<bool> videoInterstitialShowing = null,
      BannerFns bannerFns = null, InterstitialFns interstitialFns = null, IncentivizedFns incentivizedFns = null
    ) {
      this.network = network;
      // Providers without a video flag still expose a non-null one, which stays false unless a
      // subclass replaces it.
      videoInterstitalShowing = videoInterstitialShowing ?? RxRef.a(false);
      this.bannerFns = F.opt(bannerFns);
      this.interstitialFns = F.opt(interstitialFns);
      this.incentivizedFns = F.opt(incentivizedFns);
    }

    public AdNetwork network { get; private set; }
    public Option<BannerFns> bannerFns { get; protected set; }
    public IRxVal<bool> videoInterstitalShowing { get; protected set; }
    public Option<InterstitialFns> interstitialFns { get; protected set; }
    public Option<IncentivizedFns> incentivizedFns { get; protected set; }

    /// <summary>
    /// Converts the pixel size to inches through dpi and treats a diagonal of at least 6 inches as
    /// a tablet. For example, 1080x1920 at 440 dpi gives 2.45 by 4.36 inches, a diagonal of about
    /// 5.0, so a phone. A dpi of 0 makes the float divisions infinite, which counts as a tablet.
    /// </summary>
    protected static bool isTablet {
      get {
        var width = Screen.width / Screen.dpi;
        var height = Screen.height / Screen.dpi;
        var scrDiagonal = Mathf.Sqrt(Mathf.Pow(width, 2) + Mathf.Pow(height, 2));

        return scrDiagonal >= 6;
      }
    }

    /// <summary>
    /// Returns a delegate that discards its argument, so events subscribed through it produce no
    /// output.
    /// </summary>
    protected static Action<A> logger<A>(string network, string prefix) { return a => {}; }

    protected static Action<string> loggerS(string network, string prefix) { return logger<string>(network, prefix); }
    protected static Action logger0(string network, string prefix) { return () => {}; }
  }
}
