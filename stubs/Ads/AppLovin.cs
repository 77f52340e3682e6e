// Stand-in for the AppLovin plug-in: prints banners, preloads and shows interstitials, and sends
// its events to the listener object's onAppLovinEventReceived, as the plug-in does.
using System.Reflection;
using StandIns;
using UnityEngine;

public class AppLovin {
  static readonly AppLovin plugin = new AppLovin();
  public static AppLovin getDefaultPlugin() => plugin;

  string listener;
  bool interstitialLoaded;

  public void setSdkKey(string key) => Debug.Log($"AppLovin: SDK key {key}");
  public void initializeSdk() => Debug.Log("AppLovin: initialize SDK");
  public void setAdListener(string gameObjectName) => listener = gameObjectName;
  public void setAdPosition(float horizontal, float vertical) =>
    Debug.Log($"AppLovin: banner position ({horizontal}, {vertical})");

  public void showAd() {
    Debug.Log("AppLovin: show banner");
    send("LOADEDBANNER");
    send("DISPLAYEDBANNER");
  }

  public void hideAd() {
    Debug.Log("AppLovin: hide banner");
    send("HIDDENBANNER");
  }

  public void preloadInterstitial() {
    Debug.Log("AppLovin: preload interstitial");
    interstitialLoaded = true;
    send("LOADEDINTER");
  }

  public bool hasPreloadedInterstitial() => interstitialLoaded;

  public void showInterstitial() {
    Debug.Log("AppLovin: show interstitial");
    if (!interstitialLoaded) { send("LOADINTERFAILED"); return; }
    interstitialLoaded = false;
    send("DISPLAYEDINTER");
    AdScreen.Show(() => send("HIDDENINTER"));
  }

  /// <summary>Calls onAppLovinEventReceived(evt) on the listener object's behaviours, by name.</summary>
  void send(string evt) {
    Debug.Log($"AppLovin: event {evt}");
    // Events reach the listener synchronously, inside the calling method, while the plugin
    // delivers them through Unity's native message call on a later frame.
    var target = listener == null ? null : GameObject.Find(listener);
    if (!target) return;
    foreach (var behaviour in target.GetComponentsInChildren<MonoBehaviour>()) {
      if (behaviour.gameObject != target) continue;
      behaviour.GetType()
        .GetMethod("onAppLovinEventReceived", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
        ?.Invoke(behaviour, new object[] { evt });
    }
  }
}
