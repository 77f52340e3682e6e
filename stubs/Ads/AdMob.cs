// Stand-in for the AdMob plug-in (AdMob, AdMobBanner, AdMobLocation): prints banners, loads and
// shows interstitials.
using System;
using StandIns;
using UnityEngine;

public enum AdMobBanner { BANNER, IABBanner, SmartBanner }
public enum AdMobLocation { TopCenter, BottomCenter }

#pragma warning disable CS0067 // failures are never raised: nothing fails here
public static class AdMob {
  public static event Action receivedAdEvent, interstitialReceivedAdEvent;
  public static event Action<string> failedToReceiveAdEvent, interstitialFailedToReceiveAdEvent;

  static bool interstitialLoaded;

  /// <summary>
  /// Only the Android ids are used here; the plugin uses the id for the platform it runs on.
  /// </summary>
  public static void init(string androidPublisherId, string iosPublisherId) =>
    Debug.Log($"AdMob: init (publisher {androidPublisherId})");

  public static void createBanner(string androidUnitId, string iosUnitId, AdMobBanner type, AdMobLocation location) {
    Debug.Log($"AdMob: banner {type} at {location} ({androidUnitId})");
    receivedAdEvent?.Invoke();
  }

  public static void destroyBanner() => Debug.Log("AdMob: banner destroyed");

  public static void requestInterstital(string androidUnitId, string iosUnitId) {
    Debug.Log($"AdMob: interstitial requested ({androidUnitId})");
    interstitialLoaded = true;
    interstitialReceivedAdEvent?.Invoke();
  }

  public static bool isInterstitalReady() => interstitialLoaded;

  public static void displayInterstital() {
    if (!interstitialLoaded) { Debug.Log("AdMob: no interstitial loaded, nothing shown"); return; }
    interstitialLoaded = false;
    Debug.Log("AdMob: interstitial shown");
    AdScreen.Show(() => Debug.Log("AdMob: interstitial closed"));
  }
}
