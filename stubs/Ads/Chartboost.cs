// Stand-in for the Chartboost SDK (namespace ChartboostSDK): caches and shows interstitials and
// rewarded videos, raising its events in the order a real show does.
using System;
using System.Collections.Generic;
using StandIns;
using UnityEngine;

namespace ChartboostSDK {
  public enum CBImpressionError { Internal, NoAdFound, ImpressionAlreadyVisible }
  public enum CBClickError { UriInvalid, Internal }

  public sealed class CBLocation {
    public static readonly CBLocation Default = new CBLocation("Default");
    readonly string name;
    CBLocation(string name) { this.name = name; }
    public override string ToString() => name;
  }

  public sealed class CBSettings {
    public static CBSettings Instance { get; } = new CBSettings();
    static void set(string what, object value) => Debug.Log($"Chartboost: {what} = {value}");
    public void SetIOSAppId(string id) => set("iOS app id", id);
    public void SetIOSAppSecret(string secret) => set("iOS app secret", secret);
    public void SetAndroidAppId(string id) => set("Android app id", id);
    public void SetAndroidAppSecret(string secret) => set("Android app secret", secret);
    public void SetAmazonAppId(string id) => set("Amazon app id", id);
    public void SetAmazonAppSecret(string secret) => set("Amazon app secret", secret);
    public void SetAndroidPlatformIndex(int index) => set("Android platform index", index);
  }

#pragma warning disable CS0067 // clicks, failures, More Apps and In-Play are never raised here
  public class Chartboost : MonoBehaviour {
    public static event Action<CBLocation> didCacheInterstitial, didDisplayInterstitial,
      didCloseInterstitial, didDismissInterstitial, didClickInterstitial;
    public static event Action<CBLocation> didCacheRewardedVideo, didDisplayRewardedVideo,
      didCloseRewardedVideo, didDismissRewardedVideo, didClickRewardedVideo;
    public static event Action<CBLocation, int> didCompleteRewardedVideo;
    public static event Action<CBLocation> didCacheMoreApps, didDisplayMoreApps, didCloseMoreApps,
      didDismissMoreApps, didClickMoreApps, didCacheInPlay;
    public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial,
      didFailToLoadRewardedVideo, didFailToLoadMoreApps, didFailToLoadInPlay;
    public static event Action<CBLocation, CBClickError> didFailToRecordClick;
    public static event Action didPauseClickForConfirmation;

    /// <summary>The reward a completed video reports.</summary>
    const int Reward = 1;

    static readonly HashSet<CBLocation> interstitials = new HashSet<CBLocation>(),
      videos = new HashSet<CBLocation>();
    static bool autoCache = true;
    static AdScreen screen;

    /// <summary>Does nothing.</summary>
    public static void WTF() {}

    public static void setAutoCacheAds(bool value) {
      Debug.Log($"Chartboost: auto-cache {value}");
      autoCache = value;
    }

    public static bool isImpressionVisible() => AdScreen.IsVisible(screen);

    /// <summary>
    /// Caches at once and raises didCacheInterstitial during the call; the SDK fetches the ad over
    /// the network and reports it later.
    /// </summary>
    public static void cacheInterstitial(CBLocation location) {
      Debug.Log($"Chartboost: caching interstitial at {location}");
      interstitials.Add(location);
      didCacheInterstitial?.Invoke(location);
    }

    public static bool hasInterstitial(CBLocation location) => interstitials.Contains(location);

    public static void showInterstitial(CBLocation location) {
      Debug.Log($"Chartboost: show interstitial at {location}");
      if (!canShow(location, interstitials, didFailToLoadInterstitial)) return;
      didDisplayInterstitial?.Invoke(location);
      screen = AdScreen.Show(() => {
        Debug.Log("Chartboost: interstitial closed");
        didCloseInterstitial?.Invoke(location);
        didDismissInterstitial?.Invoke(location);
        if (autoCache) cacheInterstitial(location);
      });
    }

    public static void cacheRewardedVideo(CBLocation location) {
      Debug.Log($"Chartboost: caching rewarded video at {location}");
      videos.Add(location);
      didCacheRewardedVideo?.Invoke(location);
    }

    public static bool hasRewardedVideo(CBLocation location) => videos.Contains(location);

    public static void showRewardedVideo(CBLocation location) {
      Debug.Log($"Chartboost: show rewarded video at {location}");
      if (!canShow(location, videos, didFailToLoadRewardedVideo)) return;
      didDisplayRewardedVideo?.Invoke(location);
      screen = AdScreen.Show(() => {
        Debug.Log("Chartboost: rewarded video watched and closed");
        // Every rewarded video here counts as completed, because it cannot be closed early; the
        // SDK raises this only for a video watched to the end.
        didCompleteRewardedVideo?.Invoke(location, Reward);
        didCloseRewardedVideo?.Invoke(location);
        didDismissRewardedVideo?.Invoke(location);
        if (autoCache) cacheRewardedVideo(location);
      });
    }

    /// <summary>Takes the cached ad for showing, or reports why there is none to show.</summary>
    static bool canShow(
      CBLocation location, HashSet<CBLocation> cache, Action<CBLocation, CBImpressionError> failed
    ) {
      var error = isImpressionVisible() ? CBImpressionError.ImpressionAlreadyVisible
        : !cache.Remove(location) ? CBImpressionError.NoAdFound : (CBImpressionError?) null;
      if (error == null) return true;
      Debug.Log($"Chartboost: nothing shown ({error})");
      failed?.Invoke(location, error.Value);
      return false;
    }
  }
}
