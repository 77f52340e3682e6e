// Stand-in for the Vungle plug-in: after init an advert is available (again after each one
// played); display plays it, raising started, viewed and ended.
using System;
using StandIns;
using UnityEngine;

public static class Vungle {
  public static event Action onAdStartedEvent, onAdEndedEvent;
  public static event Action<double, double> onAdViewedEvent;

  static bool initialized;
  static AdScreen screen;

  public static void init(string androidAppId, string iosAppId) {
    Debug.Log($"Vungle: init, app id {androidAppId}");
    initialized = true;
  }

  public static bool isAdvertAvailable() => initialized && !AdScreen.IsVisible(screen);

  public static void displayAdvert(bool showCloseButton) =>
    play($"advert (close button {showCloseButton})");

  public static void displayIncentivizedAdvert(bool showCloseButton, string user) =>
    play($"incentivized advert (close button {showCloseButton}, user '{user}')");

  static void play(string what) {
    Debug.Log($"Vungle: display {what}");
    if (!isAdvertAvailable()) { Debug.Log("Vungle: no advert available, nothing shown"); return; }
    onAdStartedEvent?.Invoke();
    screen = AdScreen.Show(() => {
      Debug.Log("Vungle: advert viewed to the end");
      // Reports both watched time and total length as Seconds, so every view looks complete; the
      // plugin passes the real durations.
      onAdViewedEvent?.Invoke(AdScreen.Seconds, AdScreen.Seconds);
      onAdEndedEvent?.Invoke();
    });
  }
}
