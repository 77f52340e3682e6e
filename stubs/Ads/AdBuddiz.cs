// Stand-in for the AdBuddiz plug-in (AdBuddizBinding): once asked to cache, it keeps an ad ready
// (again after each one shown) and shows it.
using StandIns;
using UnityEngine;

public static class AdBuddizBinding {
  public enum ABLogLevel { Info, Error, Silent }

  static bool caching;
  static AdScreen screen;

  public static void SetLogLevel(ABLogLevel level) => Debug.Log($"AdBuddiz: log level {level}");
  public static void SetAndroidPublisherKey(string key) => Debug.Log($"AdBuddiz: Android publisher key {key}");
  public static void SetIOSPublisherKey(string key) => Debug.Log($"AdBuddiz: iOS publisher key {key}");

  public static void CacheAds() {
    Debug.Log("AdBuddiz: caching ads");
    caching = true;
  }

  public static bool IsReadyToShowAd() => caching && !AdScreen.IsVisible(screen);

  public static void ShowAd() {
    if (!IsReadyToShowAd()) { Debug.Log("AdBuddiz: no ad ready, nothing shown"); return; }
    Debug.Log("AdBuddiz: ad shown");
    screen = AdScreen.Show(() => Debug.Log("AdBuddiz: ad closed, caching the next"));
  }
}
