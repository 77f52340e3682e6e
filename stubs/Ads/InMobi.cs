// Stand-in for the InMobi Android plug-in (InMobiAndroid, InMobiAndroidManager and their enums):
// prints banners, loads and shows interstitials, raising the manager's events.
using System;
using System.Collections.Generic;
using StandIns;
using UnityEngine;

public enum InMobiAdSize { Banner_320x50, Leaderboard }
public enum InMobiAdPosition { TOP_CENTER, BOTTOM_CENTER }
public enum IMErrorCode { INVALID_REQUEST, INTERNAL_ERROR, NO_FILL, DO_MONETIZE }

#pragma warning disable CS0067 // interactions, failures and leaving the app are never raised here
public static class InMobiAndroidManager {
  public static event Action onBannerRequestSucceededEvent, onShowBannerScreenEvent,
    onDismissBannerScreenEvent, onInterstitialLoadedEvent, onShowInterstitialScreenEvent,
    onDismissInterstitialScreenEvent, onLeaveApplicationEvent;
  public static event Action<IMErrorCode> onBannerRequestFailedEvent, onInterstitialFailedEvent;
  public static event Action<Dictionary<string, object>> onBannerInteractionEvent,
    onInterstitialInteractionEvent;

  internal static void bannerLoaded() => onBannerRequestSucceededEvent?.Invoke();
  internal static void interstitialLoaded() => onInterstitialLoadedEvent?.Invoke();
  internal static void interstitialShown() => onShowInterstitialScreenEvent?.Invoke();
  internal static void interstitialDismissed() => onDismissInterstitialScreenEvent?.Invoke();
}

public static class InMobiAndroid {
  static string interstitialState = "INIT";

  public static void initialize(string appId) => Debug.Log($"InMobi: initialize, app id {appId}");

  /// <summary>
  /// refreshInterval is only logged here, so the banner loads once and never refreshes, while the
  /// plugin reloads the banner on that interval.
  /// </summary>
  public static void createBanner(InMobiAdPosition position, string appId, InMobiAdSize size, int refreshInterval) {
    Debug.Log($"InMobi: banner {size} at {position}, app id {appId}, refresh every {refreshInterval} s");
    InMobiAndroidManager.bannerLoaded();
  }

  public static void destroyBanner() => Debug.Log("InMobi: banner destroyed");

  public static void loadInterstitial(string appId) {
    Debug.Log($"InMobi: load interstitial, app id {appId}");
    if (interstitialState == "ACTIVE") return;
    interstitialState = "READY";
    InMobiAndroidManager.interstitialLoaded();
  }

  public static string getInterstitialState() => interstitialState;

  public static void showInterstitial() {
    Debug.Log("InMobi: show interstitial");
    if (interstitialState != "READY") { Debug.Log("InMobi: no interstitial loaded, nothing shown"); return; }
    interstitialState = "ACTIVE";
    InMobiAndroidManager.interstitialShown();
    AdScreen.Show(() => {
      Debug.Log("InMobi: interstitial dismissed");
      interstitialState = "INIT";
      InMobiAndroidManager.interstitialDismissed();
    });
  }
}
